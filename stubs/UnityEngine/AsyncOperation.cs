// Stands in for Unity's UnityEngine.AsyncOperation: a loading job a coroutine can wait on; the loaders (scenes, resources, requests) complete it.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;

        public bool isDone
        {
            get { return CheckDone(); }
        }

        public float progress
        {
            get { return isDone ? 1f : m_Progress; }
        }

        /// <summary>Whether the job is finished; a loader whose job finishes elsewhere may decide it.</summary>
        internal virtual bool CheckDone()
        {
            return m_Done;
        }

        /// <summary>Marks the job finished (progress 1).</summary>
        internal void Complete()
        {
            m_Progress = 1f;
            m_Done = true;
        }
    }
}
