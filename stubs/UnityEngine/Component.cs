// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: parts of a GameObject; the engine host runs their life cycle, coroutines and invokes.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject game_object;
        internal bool awoken;
        internal bool enable_called;
        internal bool started;

        public GameObject gameObject
        {
            get { return game_object; }
        }

        public Transform transform
        {
            get { return game_object.transform; }
        }

        public override string name
        {
            get { return game_object.name; }
            set { game_object.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return game_object.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return game_object.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return game_object.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return game_object.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return game_object.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            game_object.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            game_object.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Engine.StartCoroutine(this, methodName, false, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Engine.StartCoroutine(this, methodName, true, value);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutine(this, methodName);
        }

        public void Invoke(string methodName, float time)
        {
            // The delay is measured on the engine host's fixed clock of 30 frames per second, not
            // on Unity's scaled game time.
            Engine.Invoke(this, methodName, time);
        }
    }
}
