// Stand-in for UnityEngine's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation): markers the engine host's coroutine runner reads.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method_name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting_for;
        internal float resume_at;
        internal long yield_frame;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Done from creation unless SetDone(false) is called, whereas Unity's operations report
        /// done only once their work finishes.
        /// </summary>
        private bool m_IsDone = true;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        internal void SetDone(bool value)
        {
            m_IsDone = value;
        }
    }
}
