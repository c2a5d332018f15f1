/*
 * Tracks resource upload tasks by ID in one process-wide dictionary that maps each ID to a
 * ResUploadStatus. A task enters as Request through AddResTask. Callers poll CheckResTaskIsRequest
 * to learn whether it may still proceed, and StopAllResTask switches every entry to Abort so those
 * polls start returning false. DelResTask drops the entry once the task is done. Adding, removing,
 * aborting and the status check all run under the same lock object.
 */
using System.Collections.Generic;
namespace ResTransfer.Upload
{
    class ResTaskMgr
    {
        /// <summary>
        /// Created lazily by Instance on first access.
        /// </summary>
        private static ResTaskMgr instance = null;

        private  Dictionary<string, ResUploadStatus> dictResTasks = null;

        private object locker = new object();

        public ResTaskMgr()
        {
            dictResTasks = new Dictionary<string, ResUploadStatus>();
        }

        public static ResTaskMgr Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ResTaskMgr();
                }
                return instance;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the ID is already present, so an ID must be
        /// removed with DelResTask before it can be added again.
        /// </summary>
        public void AddResTask(string ResTaskID)
        { 
            lock(locker)
            {
                dictResTasks.Add(ResTaskID, ResUploadStatus.Request);
            }

        }

        /// <summary>
        /// Returns false for a null or empty ID before the lookup, because ContainsKey throws on a
        /// null key.
        /// </summary>
        public bool FindResTask(string ResTaskID)
        {
            if (string.IsNullOrEmpty(ResTaskID))
            {
                return false;
            }

            if (dictResTasks.ContainsKey(ResTaskID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the ID exists and its status is still Request; an aborted or unknown ID
        /// gives false.
        /// </summary>
        public bool CheckResTaskIsRequest(string resTaskID)
        {
            lock (locker)
            {
                if (FindResTask(resTaskID))
                {
                    if (dictResTasks[resTaskID] == ResUploadStatus.Request)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        public void DelResTask(string ResTaskID)
        {

            lock (locker)
            {
                if(dictResTasks.ContainsKey(ResTaskID))
                {
                    dictResTasks.Remove(ResTaskID);
                }
            } 

        }

        public void StopAllResTask()
        {
            lock(locker)
            {
                if (dictResTasks != null)
                { 
                    // The keys are copied first, so the loop never enumerates the dictionary it is
                    // writing to.
                    List<string> lstkeys = new List<string>(dictResTasks.Keys);
                    for(int i =0;i < lstkeys.Count; i++)
                    {
                        dictResTasks[lstkeys[i]] = ResUploadStatus.Abort;
                    }
                }
            }
        }

        /// <summary>
        /// True when at least one task is tracked, whatever its status.
        /// </summary>
        public bool CheckListResTasks()
        {
            if (dictResTasks != null && dictResTasks.Count != 0)
            {
                return true;
            }
            return false;
        }
    }
}
