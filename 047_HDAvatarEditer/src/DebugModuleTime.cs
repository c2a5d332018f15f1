/*
 * Collects and logs per-role timing records for loading work. A role is a LoadRoleTime kept in
 * LoadRoles under a guid. StartRecord adds a named record to one of the role's four lists,
 * stamping its begin time from the shared global stopwatch and starting a per-task part stopwatch.
 * EndRecord stops that part stopwatch and fills in load time, end time and size. The print methods
 * then write one "[performance test]" line per record and drop the role; StopWatchTimer supplies
 * every stopwatch through one static instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using CommonUtility;
using UniRx;
using Debug = UnityEngine.Debug;
namespace HDAvatarEditer
{
    public class DebugModuleTime
    {
        public LoadModuleInitTime LoadModuleTime;
        /// <summary>
        /// Roles being timed, matched by guid; an entry lives from CreateCurRoleTime until a print
        /// method or the single-argument EndRecord removes it.
        /// </summary>
        public List<LoadRoleTime> LoadRoles;

        public float NetTime;
        public float DBTime;
        public float LoadAllABpackageTime;

        public DebugModuleTime()
        {
            LoadRoles = new List<LoadRoleTime>(); 
        }
        /// <summary>
        /// Selects which of a role's four lists StartRecord and EndRecord use; the print methods
        /// emit the lists in the order DOWNLOAD, LOAD, APPLY, OTHER.
        /// </summary>
        public enum RECORD_TYPE
        {
            DOWNLOAD,
            LOAD,
            APPLY,
            OTHER,
        }
        #region GuId相关
         /// <summary>
         /// A null or empty guid, or one already registered, only logs a warning and adds nothing.
         /// </summary>
         public void CreateCurRoleTime(string guid)
         {
             if(!string.IsNullOrEmpty(guid))
             { 
                int index = LoadRoles.FindIndex(r => r.guid == guid);
                if (index == -1)
                {
                     LoadRoleTime curRole = new LoadRoleTime("");
                     curRole.guid = guid;
                     LoadRoles.Add(curRole);
                     
                }
                else
                {
                    Debug.LogWarningFormat("已经存在 {0} 的LoadRoleTime" , guid);
                }
             }
             else
             {
                Debug.LogWarning("创建LoadRoleTime失败，传入guid为空");
             }
         }
         /// <summary>
         /// Matches guids ordinally; for a null, empty or unknown guid it returns a new
         /// LoadRoleTime held by no list, so records added to it are not kept.
         /// </summary>
         public LoadRoleTime GetCurRole(string guid)
         {
             LoadRoleTime curRole = new LoadRoleTime("");
             if(!string.IsNullOrEmpty(guid))
             {
                int index = LoadRoles.FindIndex(r => r.guid.Equals(guid,StringComparison.Ordinal));
                if (index == -1)
                {                 
                    return curRole;
                }
                else
                {
                    return LoadRoles[index];
                }
             }
             else
             {
                return curRole;
             }
         }
        #endregion
        #region 打印Role初始化时间
        /// <summary>
        /// Defers printing by one frame through UniRx Observable.NextFrame, so records ended later
        /// in the current frame are still included.
        /// </summary>
        public void PrintModuleInitTime_NextFrame(string guid)
        {
            Observable.NextFrame().Subscribe(_=>PrintModuletInitTime(guid));
            
        }
        public void PrintModuletInitTime(string guid)
        {
            LoadRoleTime printRole = GetCurRole(guid);
            string logtext = "[performance test]";
            Debug.Log("[performance test begin]");
           
            // The header line treats the whole role as one task from 0 to TotalTime;
            // GetFileSize(0) returns null, so its size field prints empty.
            Debug.Log(logtext + " taskname:loadrole_" + guid + " beginTime:0 endTime:" + printRole.TotalTime + " loadTime:" + printRole.TotalTime + " size:" + GetFileSize(0));
            for (int i = 0; i < printRole.DownloadTimes.Count; i++)
            {
                CommonTime commontime = printRole.DownloadTimes[i];
                Debug.Log(logtext + " taskname:" + commontime.taskname + " beginTime:" + commontime.beginTime + " endTime:" + commontime.endTime + " loadTime:" + commontime.loadTime + " size:" + GetFileSize(commontime.size));
            }
            for (int i = 0; i < printRole.LoadTimes.Count; i++)
            {
                CommonTime commontime = printRole.LoadTimes[i];
                Debug.Log(logtext + " taskname:" + commontime.taskname + " beginTime:" + commontime.beginTime + " endTime:" + commontime.endTime + " loadTime:" + commontime.loadTime + " size:" + GetFileSize(commontime.size));
            }
            for (int i = 0; i < printRole.ApplyTimes.Count; i++)
            {
                CommonTime commontime = printRole.ApplyTimes[i];
                Debug.Log(logtext + " taskname:" + commontime.taskname + " beginTime:" + commontime.beginTime + " endTime:" + commontime.endTime + " loadTime:" + commontime.loadTime + " size:" + GetFileSize(commontime.size));
            }
            for (int i = 0; i < printRole.OtherTimes.Count; i++)
            {
                CommonTime commontime = printRole.OtherTimes[i];
                Debug.Log(logtext + " taskname:" + commontime.taskname + " beginTime:" + commontime.beginTime + " endTime:" + commontime.endTime + " loadTime:" + commontime.loadTime + " size:" + GetFileSize(commontime.size));
            }

            Debug.Log("[performance test end]");
            // Removing the entry ends its lifetime, so printing the same guid again shows an empty
            // role.
            LoadRoles.Remove(printRole);
        }

        private bool CheckIsStruct(FieldInfo field)
        {
            Type type = field.FieldType;
            if(type.IsArray || type.IsClass)
            {
                return false;
            }
            if(type == typeof(string))
            {
                return false;
            }
            if(type == typeof(int) )
            {
                return false;
            }
            if(type == typeof(float))
            {
                return false;
            }
            if(type == typeof(Vector2))
            {
                return false;
            }
            if(type == typeof(Vector3))
            {
                return false;
            }
            if (type == typeof(Color))
            {
                return false;
            }
            if(type.IsEnum)
            {
                return false;
            }
            if(type == typeof(bool))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Divides by 1024 until the value is under 1024 or GB is reached, e.g. 3,145,728 → 3,072 →
        /// 3 with index 2, giving "3MB"; since byteLenght is a long, 1,536 gives "1KB". Zero
        /// returns null.
        /// </summary>
        public string GetFileSize(long byteLenght)
        {
            if(byteLenght == 0)
            {
                return null;
            }
            string[] sizeType = new string[4] {"B", "KB", "MB", "GB" };
            int index = 0;
            // The index bound stops at GB, so 5,497,558,138,880 bytes prints as "5120GB".
            while (byteLenght >= 1024 && index + 1 < sizeType.Length)
            {
                index++;
                byteLenght /= 1024;
            }
            string FileSize = string.Format("{0:0.##}{1}", byteLenght, sizeType[index]);
            return FileSize;
        }

        #endregion
        #region AB计时相关
        /// <summary>
        /// The role comes from the module-wide HDAvartarModule.HDModuleHandle.ModuleTime instance,
        /// not from this object.
        /// </summary>
        public void StartRecord(string guid, string taskname, RECORD_TYPE recordType)
        {
            LoadRoleTime curRole = HDAvartarModule.HDModuleHandle.ModuleTime.GetCurRole(guid);
            CommonTime newTime = default(CommonTime);
            newTime.taskname = taskname;

            // beginTime is the global elapsed milliseconds, read while paused and then resumed;
            // GlobalSW must already exist via InitGlobalSW, and this Start also restarts it after
            // InitGlobalSW has left it stopped.
            StopWatchTimer.swTimer.GlobalSW.Stop();
            newTime.beginTime = StopWatchTimer.swTimer.GlobalSW.ElapsedMilliseconds;
            StopWatchTimer.swTimer.GlobalSW.Start();

            // A taskname already in the list keeps its first record and beginTime, but InitPartSW
            // still restarts the part stopwatch: started at 1000 ms, restarted at 1400 ms, ended
            // at 1600 ms gives beginTime 1000, loadTime 200, endTime 1200.
            int index = -1;
            switch (recordType)
            {
                case RECORD_TYPE.APPLY:
                    index = curRole.ApplyTimes.FindIndex(time => time.taskname.Equals(taskname, StringComparison.Ordinal));
                    if (index == -1)
                        curRole.ApplyTimes.Add(newTime);
                    break;
                case RECORD_TYPE.DOWNLOAD:
                    index = curRole.DownloadTimes.FindIndex(time => time.taskname.Equals(taskname, StringComparison.Ordinal));
                    if (index == -1)
                        curRole.DownloadTimes.Add(newTime);
                    break;
                case RECORD_TYPE.LOAD:
                    index = curRole.LoadTimes.FindIndex(time => time.taskname.Equals(taskname, StringComparison.Ordinal));
                    if (index == -1)
                        curRole.LoadTimes.Add(newTime);

                    break;
                case RECORD_TYPE.OTHER:
                    index = curRole.OtherTimes.FindIndex(time => time.taskname.Equals(taskname, StringComparison.Ordinal));
                    if (index == -1)
                        curRole.OtherTimes.Add(newTime);
                    break;
            }
            // Part stopwatches are keyed by taskname alone, so the same taskname timed for two
            // roles or types at once shares one stopwatch.
            StopWatchTimer.swTimer.InitPartSW(taskname);
        }
        /// <summary>
        /// If the chosen list has no record for taskname, nothing changes and the part stopwatch
        /// stays. size is written only when given.
        /// </summary>
        public void EndRecord(string guid, string taskname, RECORD_TYPE recordType,long? size = null)
        {
            LoadRoleTime curRole = HDAvartarModule.HDModuleHandle.ModuleTime.GetCurRole(guid);
            int index = -1;
            switch (recordType)
            {
                case RECORD_TYPE.APPLY:
                    index = curRole.ApplyTimes.FindIndex(time => time.taskname == taskname);
                    if (index != -1)
                    {
                        CommonTime theTime = curRole.ApplyTimes[index];
                        // GetPartSW stops the stopwatch before the read; when it is missing,
                        // loadTime keeps its earlier value, so a fresh record gets endTime equal
                        // to beginTime.
                        StopWatchTimer.TimerInfo? curTimi = StopWatchTimer.swTimer.GetPartSW(taskname);
                        if (curTimi != null)
                            theTime.loadTime = curTimi.Value.timer.ElapsedMilliseconds;
                        StopWatchTimer.swTimer.RemovePartSW(taskname);
                        // endTime is derived rather than measured: beginTime 1200 plus loadTime
                        // 350 gives 1550 ms.
                        theTime.endTime = theTime.beginTime + theTime.loadTime;
                        if (size != null)
                            theTime.size = size.Value;
                        // The entry was read into a local, so it is written back at the same index
                        // to keep the change.
                        curRole.ApplyTimes[index] = theTime;
                    }
                    break;
                case RECORD_TYPE.DOWNLOAD:
                    index = curRole.DownloadTimes.FindIndex(time => time.taskname == taskname);
                    if (index != -1)
                    {
                        CommonTime theTime = curRole.DownloadTimes[index];

                        StopWatchTimer.TimerInfo? curTimi = StopWatchTimer.swTimer.GetPartSW(taskname);
                        if (curTimi != null)
                            theTime.loadTime = curTimi.Value.timer.ElapsedMilliseconds;
                        StopWatchTimer.swTimer.RemovePartSW(taskname);
                        theTime.endTime = theTime.beginTime + theTime.loadTime;
                        if (size != null)
                            theTime.size = size.Value;
                        curRole.DownloadTimes[index] = theTime;
                    }
                    break;
                case RECORD_TYPE.LOAD:
                    index = curRole.LoadTimes.FindIndex(time => time.taskname == taskname);
                    if (index != -1)
                    {
                        CommonTime theTime = curRole.LoadTimes[index];
                        StopWatchTimer.TimerInfo? curTimi = StopWatchTimer.swTimer.GetPartSW(taskname);
                        if (curTimi != null)
                            theTime.loadTime = curTimi.Value.timer.ElapsedMilliseconds;
                        StopWatchTimer.swTimer.RemovePartSW(taskname);
                        theTime.endTime = theTime.beginTime + theTime.loadTime;
                        if (size !=null)
                            theTime.size = size.Value ; 
                        curRole.LoadTimes[index] = theTime;
                    }
                    break;
                case RECORD_TYPE.OTHER:
                    index = curRole.OtherTimes.FindIndex(time => time.taskname == taskname);
                    if (index != -1)
                    {
                        CommonTime theTime = curRole.OtherTimes[index];
                        
                        StopWatchTimer.TimerInfo? curTimi = StopWatchTimer.swTimer.GetPartSW(taskname);
                        if (curTimi != null)
                            theTime.loadTime = curTimi.Value.timer.ElapsedMilliseconds;
                        StopWatchTimer.swTimer.RemovePartSW(taskname);
                        theTime.endTime = theTime.beginTime + theTime.loadTime;
                        if (size != null)
                            theTime.size = size.Value;
                        curRole.OtherTimes[index] = theTime;
                    }
                    break;
            }
        }
        /// <summary>
        /// Times a standalone task, using taskname as the role guid too: it registers a role, adds
        /// one OTHER record with beginTime 0 and starts a part stopwatch, without reading the
        /// global stopwatch.
        /// </summary>
        public void StartRecord(string taskname)
        {
            CommonTime newTime = default(CommonTime);
            newTime.taskname = taskname;
            newTime.beginTime = 0;
            DebugModuleTime module = HDAvartarModule.HDModuleHandle.ModuleTime;
            module.CreateCurRoleTime(taskname);
            LoadRoleTime role = module.GetCurRole(taskname);
            int index = role.OtherTimes.FindIndex(time => time.taskname.Equals(taskname, StringComparison.Ordinal));
            if (index == -1)
                role.OtherTimes.Add(newTime);

            StopWatchTimer.swTimer.InitPartSW(taskname);
        }
        /// <summary>
        /// Logs the task directly instead of through the print methods; since beginTime is 0,
        /// endTime equals loadTime. The role is removed from this object's LoadRoles even when no
        /// record matched.
        /// </summary>
        public void EndRecord(string taskname)
        {
            LoadRoleTime curRole = HDAvartarModule.HDModuleHandle.ModuleTime.GetCurRole(taskname);
            
            int index = curRole.OtherTimes.FindIndex(time => time.taskname == taskname);
            if (index != -1)
            {
                CommonTime theTime = curRole.OtherTimes[index];

                StopWatchTimer.TimerInfo? curTimi = StopWatchTimer.swTimer.GetPartSW(taskname);
                if (curTimi != null)
                    theTime.loadTime = curTimi.Value.timer.ElapsedMilliseconds;
                StopWatchTimer.swTimer.RemovePartSW(taskname);
                theTime.endTime = theTime.beginTime + theTime.loadTime;

                Debug.LogFormat("[performance test] taskname:{0} beginTime:{1} endTime:{2} loadTime:{3}", theTime.taskname, theTime.beginTime, theTime.endTime, theTime.loadTime);
            }
            LoadRoles.Remove(curRole);
        }
        #endregion

    }

    /// <summary>
    /// All four lists start empty, so StartRecord can append without null checks.
    /// </summary>
    public class LoadRoleTime
    {
        public static Stopwatch startSW;

        public string guid;
        public float TotalTime;
        public List<CommonTime> DownloadTimes;
        public List<CommonTime> LoadTimes;
        public List<CommonTime> ApplyTimes;
        public List<CommonTime> OtherTimes;
        public LoadRoleTime(string Inguid = "")
        {
            guid = Inguid;
            TotalTime = 0;
            DownloadTimes = new List<CommonTime>();
            LoadTimes = new List<CommonTime>();
            ApplyTimes = new List<CommonTime>();
            OtherTimes = new List<CommonTime>();
        }
    }

    /// <summary>
    /// One global stopwatch plus named part stopwatches, shared through the static swTimer
    /// instance.
    /// </summary>
    public class StopWatchTimer
    {
        public struct TimerInfo
        {
            public string  name;
            public Stopwatch timer;
        }
        public List<TimerInfo> Timers = new List<TimerInfo>();

        public Stopwatch GlobalSW;
        private static StopWatchTimer _stopWatch = new StopWatchTimer();
        public static StopWatchTimer swTimer
        {
            get
            {
                return _stopWatch;
            }
        }
        /// <summary>
        /// The first call creates and starts GlobalSW; each later call stops and zeroes it, leaving
        /// it stopped until something such as StartRecord calls Start.
        /// </summary>
        public void InitGlobalSW()
        {
            if (GlobalSW == null)
            {
                GlobalSW = new Stopwatch();
                GlobalSW.Start();
            }
            else if (GlobalSW != null && GlobalSW.IsRunning)
            {
                GlobalSW.Stop();
                GlobalSW.Reset();
            }
            else
            {
                GlobalSW.Reset();
            }
        }


        public void InitPartSW(string timername)
        {
            int index = Timers.FindIndex(t => t.name == timername);
            if(index == -1)
            {    
                TimerInfo newTimer = new TimerInfo();
                newTimer.name = timername;
                newTimer.timer = new Stopwatch();
                newTimer.timer.Start();
                Timers.Add(newTimer);
            }
            else
            {
                // TimerInfo is a struct, but its timer field refers to a Stopwatch object, so
                // Reset and Start act on the stored stopwatch.
                Timers[index].timer.Reset();
                Timers[index].timer.Start();
            }
           
        }
        /// <summary>
        /// Stops the named stopwatch and returns a copy of its entry whose timer is that same
        /// stopped Stopwatch, so its elapsed time stays fixed; an unknown name returns null.
        /// </summary>
        public TimerInfo? GetPartSW(string timername)
        {
            int index = Timers.FindIndex(t => t.name == timername);
            if(index !=-1)
            {
                Timers[index].timer.Stop();
                return Timers[index];
            }
            else
            {
                return null;
            }
        }
        public void RemovePartSW(string timername)
        {
            int index = Timers.FindIndex(t => t.name == timername);
            if (index != -1)
            {
                Timers.RemoveAt(index);
            }
        }
    }
}
