// Stand-in for UnityEngine's Object: name, instance id, Unity's "destroyed equals null" test, Destroy, DontDestroyOnLoad and Instantiate.
namespace UnityEngine
{
    public class Object
    {
        private static int next_instance_id;

        private int instance_id = --next_instance_id;
        private string m_Name = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID()
        {
            return instance_id;
        }

        internal Object CloneAsset()
        {
            Object clone = (Object)MemberwiseClone();
            clone.instance_id = --next_instance_id;
            clone.m_Name = m_Name + "(Clone)";
            return clone;
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool a_null = !a;
            bool b_null = !b;
            // Two different objects that are both destroyed count as equal here, unlike Unity,
            // which compares two non-null references by instance id and so finds them unequal.
            if (a_null || b_null)
            {
                return a_null && b_null;
            }
            return false;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            Object obj = other as Object;
            if (ReferenceEquals(obj, null) && other != null)
            {
                return false;
            }
            return this == obj;
        }

        public override int GetHashCode()
        {
            return instance_id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.QueueDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null && go.transform.parent != null)
            {
                Debug.Log("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            }
            else if (go != null)
            {
                go.dont_destroy_on_load = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Instantiate(original);
        }
    }
}
