/*
 * Runs a recording session in which each page of the current file plays for a set time while
 * sub-components capture it. A lazily created singleton holds the per-page play times and the
 * component list. Init wires up four components, the page-play queue's events and the file
 * manager's page-removal event, and Release undoes that wiring. StartRecord prepares the editor
 * and the components, then queues one timed work per page. Those works call SwitchPage,
 * StartRecordPage and StopRecordPage back through this class, which forwards each call to its
 * components. The session ends when the queue runs empty (completed) or when EndRecord is called
 * (cancelled), and both paths go through ReleaseRecordComponent.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using GalroRo;

namespace EltaTix
{
    /// <summary>
    /// Offers the same IRecordComponent calls as its children, so a page work can reach the whole
    /// set of components through this one object.
    /// </summary>
    public class VideoRecorderController : IRecordComponent
    {
        private static VideoRecorderController _instance;
        private static readonly object Locker = new object();
        /// <summary>
        /// Double-checked locking. The unlocked null test skips the lock once the instance exists.
        /// The second test inside the lock stops two threads that both saw null from each creating
        /// an instance.
        /// </summary>
        public static VideoRecorderController Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new VideoRecorderController();
                        }
                    }   
                }
                return _instance;
            }
        }
        
        /// <summary>
        /// Play time given to a page that has a valid id but no entry set through SetPagePlayTime.
        /// </summary>
        public const int DefaultRecordTime = 5;

        /// <summary>
        /// Records whether action items were showing when recording began. ReleaseRecordComponent
        /// reads it so it re-initialises them only if InitRecordComponent released them.
        /// </summary>
        private bool _showActionItem;

        /// <summary>
        /// Play time per page id. Entries are added only with a positive time, and they are dropped
        /// when the file manager removes the page.
        /// </summary>
        private readonly Dictionary<string,int> _pageAutoPlayTimeDict = new Dictionary<string,int>();
        
        /// <summary>
        /// Components that receive every forwarded recording call, in the order they were added.
        /// </summary>
        private readonly List<IRecordComponent> _recordComponents = new List<IRecordComponent>(); 

        private readonly VideoRecorderPagePlayWorkQueue _pagePlayWorkQueue = new VideoRecorderPagePlayWorkQueue();
        
        #region Event

        /// <summary>
        /// Raised by StartRecord after component setup, even when that setup threw.
        /// </summary>
        private readonly WeakAction _onRecordStart = new WeakAction();
        
        public event Action OnRecordStart
        {
            add => _onRecordStart.Add(value);
            remove => _onRecordStart.Remove(value);
        }

        /// <summary>
        /// Raised only when the page-play queue reports that every page has finished.
        /// </summary>
        private readonly WeakAction _onRecordCompleted = new WeakAction();
        
        public event Action OnRecordCompleted
        {
            add => _onRecordCompleted.Add(value);
            remove => _onRecordCompleted.Remove(value);
        }

        /// <summary>
        /// Raised by EndRecord, the caller-driven stop.
        /// </summary>
        private readonly WeakAction _onRecordCancel = new WeakAction();
        
        public event Action OnRecordCancel
        {
            add => _onRecordCancel.Add(value);
            remove => _onRecordCancel.Remove(value);
        }

        #endregion

        /// <summary>
        /// Private, so the only instance is the one Instance creates.
        /// </summary>
        private VideoRecorderController()
        {
            
        }

        /// <summary>
        /// Must run before StartRecord, because it fills the component list that every forwarded
        /// call walks. Calling it again without Release adds a second copy of each component and
        /// subscribes each handler a second time. An exception part way through is logged and keeps
        /// whatever was registered before it.
        /// </summary>
        public void Init()
        {
            try
            {
                AddRecordComponent(new RecordActionComponent());
                AddRecordComponent(new RecordMediaComponent());
                AddRecordComponent(new RecordWordCloudComponent());
                AddRecordComponent(new RecordPostProcessingComponent());

                _pagePlayWorkQueue.OnPagePlayCompleted += OnPagePlayCompletedEvent;
                _pagePlayWorkQueue.OnAllPagePlayCompleted += OnAllPagePlayCompletedEvent;

                FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;
            }
            catch (Exception e)
            {
               LogHelper.LogError(e);
            }
        }

        public void Release()
        {
            try
            {
                ClearRecordComponent();
                _recordComponents.Clear();
                
                _pagePlayWorkQueue.Release();
                _pagePlayWorkQueue.OnPagePlayCompleted -= OnPagePlayCompletedEvent;
                _pagePlayWorkQueue.OnAllPagePlayCompleted -= OnAllPagePlayCompletedEvent;
                
                FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Keeps the play-time table free of ids of deleted pages. Null entries in the removed set
        /// are skipped.
        /// </summary>
        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            foreach (var p in e.Pages)
            {
                if (p != null && _pageAutoPlayTimeDict.ContainsKey(p.PageID))
                {
                    _pageAutoPlayTimeDict.Remove(p.PageID);
                }
            }
        }

        /// <summary>
        /// A non-positive time or an empty id is logged and ignored, so the table never holds a
        /// time that callers would treat as unusable. A repeat call for the same id replaces the
        /// earlier time.
        /// </summary>
        public void SetPagePlayTime(string pageId, int time)
        {
            if (time > 0 && !string.IsNullOrEmpty(pageId))
            {
                _pageAutoPlayTimeDict[pageId] = time;
            }
            else
            {
                LogHelper.LogError($"{GetType()} SetPagePlayTime error : pageId={pageId}, time={time}");
            }
        }

        /// <summary>
        /// Returns -1 for a null or empty id, the stored time for a known id, and DefaultRecordTime
        /// otherwise. Callers treat any result that is not positive as a page to skip.
        /// </summary>
        public int GetPageAutoPlayTime(string pageId)
        {
            int playTime = DefaultRecordTime; 
            if (!string.IsNullOrEmpty(pageId))
            {
                if (_pageAutoPlayTimeDict.ContainsKey(pageId))
                {
                    playTime = _pageAutoPlayTimeDict[pageId];
                }
            }
            else
            {
                playTime = -1;
            }

            return playTime;
        } 
        
        /// <summary>
        /// Sums play times over the current file's pages, leaving out any result that is not
        /// positive. Example: the first page has 8 stored, the second has nothing stored and the
        /// third is null, giving 8 + 5 + 0 = 13. Returns 0 when no file is open.
        /// </summary>
        public int GetAllAutoPlayTime()
        {
            int time = 0;
            var file = FileManager.Instance.CurrentFile;
            if (file != null)
            {
                for (int i = 0; i < file.PageCount; i++)
                {
                    var pageId = file.GetPage(i)?.PageID;
                    var playTime = GetPageAutoPlayTime(pageId);
                    if (playTime > 0)
                    {
                        time += playTime;
                    }
                }
            }
            return time;
        }

        /// <summary>
        /// A failure in component setup is logged, and OnRecordStart is still raised afterwards.
        /// </summary>
        public void StartRecord()
        {
            try
            {
                InitRecordComponent();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            _onRecordStart.Invoke();
            LogHelper.Log($"{GetType()} start record");
        }

        private void OnPagePlayCompletedEvent()
        {
            
        }

        /// <summary>
        /// Natural end of a session, reached once the queue has finished its last page work. Editor
        /// state is restored before listeners hear of the completion.
        /// </summary>
        private void OnAllPagePlayCompletedEvent()
        {
            ReleaseRecordComponent();
            _onRecordCompleted.Invoke();
            LogHelper.Log($"{GetType()} record completed");
        }

        /// <summary>
        /// Caller-driven stop. After restoring state it also calls RecorderUtility.EndRecorder,
        /// which the completed path does not, and it raises OnRecordCancel instead of
        /// OnRecordCompleted.
        /// </summary>
        public void EndRecord()
        {
            ReleaseRecordComponent();
            
            RecorderUtility.EndRecorder();
            _onRecordCancel.Invoke();
            LogHelper.Log($"{GetType()} cancel record");
        }

        /// <summary>
        /// Rejects any VideoRecorderController, so the controller is never in its own list;
        /// forwarding a call to itself would recurse without end. Nulls and duplicates are not
        /// filtered.
        /// </summary>
        public void AddRecordComponent(IRecordComponent componnet)
        {
            if (!(componnet is VideoRecorderController))
            {
                _recordComponents.Add(componnet);
            }
        }

        public void RemoveRecordComponent(IRecordComponent componnet)
        {
            _recordComponents.Remove(componnet); 
        }

        public void ClearRecordComponent()
        {
            _recordComponents.Clear();
        }

        
        /// <summary>
        /// Prepares the editor and queues the page works. Shortcuts are turned off by queuing a
        /// custom command, and ReleaseRecordComponent queues the matching register command. The
        /// action-item visibility is stored before the items are released, so the release step
        /// knows whether to restore them.
        /// </summary>
        public void InitRecordComponent()
        {
            #region 注销快捷键
            var commandBody = new SylaTec.CommandBody()
            {
                Type = SylaTec.CommandType.Custom,
                CustomType = "UnRegisterShortcutOperation",
            };
            SylaTec.CommandQueueManager.Instance.CreateWork(commandBody);
            #endregion
            
            BasicOperation.SelectionManager.Instance.ClearSelection();
            _showActionItem = ActionItemManager.Instance.ShowActionItem;
            if (_showActionItem)
            {
                ActionItemManager.Instance.Release();
            }
            
            try
            {
                // The whole loop sits inside one try, so a component that throws stops the loop
                // and later components are not initialised. The page works below are still queued.
                foreach (var component in _recordComponents)
                {
                    component.InitRecordComponent();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            // Queues one work per page in page order, each carrying its own play time. Pages whose
            // time is not positive, such as a null page giving -1, are logged and left out of the
            // recording.
            var file = FileManager.Instance.CurrentFile;
            if (file != null)
            {
                for (int i = 0; i < file.PageCount; i++)
                {
                    var page = file.GetPage(i);
                    var playTime = GetPageAutoPlayTime(page?.PageID);
                    if (playTime > 0)
                    {
                        _pagePlayWorkQueue.CreateWork(file, i, playTime);
                    }
                    else
                    {
                        LogHelper.LogError($"{GetType()} StartRecord error : PageID={page?.PageID}, time={playTime}");
                    }
                }
            }
            else
            {
                LogHelper.LogError($"{GetType()} StartRecord error : file==null");
            }
        }
        
        /// <summary>
        /// Mirrors InitRecordComponent. Shortcuts are registered again, action items are
        /// re-initialised only if they were visible at start, the page queue is released and each
        /// component is released. Both OnAllPagePlayCompletedEvent and EndRecord call it.
        /// </summary>
        public void ReleaseRecordComponent()
        {
            #region 恢复快捷键
            var commandBody = new SylaTec.CommandBody()
            {
                Type = SylaTec.CommandType.Custom,
                CustomType = "RegisterShortcutOperation",
            };
            SylaTec.CommandQueueManager.Instance.CreateWork(commandBody);
            #endregion
            
            if (_showActionItem)
            {
                ActionItemManager.Instance.Initialize();
            }
            
            _pagePlayWorkQueue.Release();
            
            try
            {
                // As in setup, one throwing component ends the loop for the components after it.
                foreach (var component in _recordComponents)
                {
                    component.ReleaseRecordComponent();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// A page work calls this before it starts timing its page, so every component knows the
        /// page before StartRecordPage.
        /// </summary>
        public void SwitchPage(PriviZo.PPTPage.PageInstance page)
        {
            try
            {
                foreach (var component in _recordComponents)
                {
                    component.SwitchPage(page);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        public void StartRecordPage()
        {
            try
            {
                foreach (var component in _recordComponents)
                {
                    component.StartRecordPage();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Page works call this on both Complete and Stop. Components therefore receive it even
        /// without a preceding StartRecordPage, for example when a work stops while its transition
        /// is still playing or when its page was invalid.
        /// </summary>
        public void StopRecordPage()
        {
            try
            {
                foreach (var component in _recordComponents)
                {
                    component.StopRecordPage();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
    }
}
