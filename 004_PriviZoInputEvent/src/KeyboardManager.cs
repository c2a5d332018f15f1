/*
 * Polls every Unity key code once per frame and reports changes in the held key set to registered
 * listeners. A lazily created singleton sorts the key codes into modifier, mouse-button and
 * all-other lists at construction. DealKeyboardEvent, driven by StandaloneInputModuleEx.Process,
 * reads those keys through Input into three per-frame lists. Each frame's result is copied into a
 * KeyboardState and compared with the previous frame's, and a debounce based on
 * pressResponseInterval decides whether listeners hear about it. A held, unchanged combination is
 * reported repeatedly as a press once the interval has passed, and listeners are invoked over a
 * snapshot with their exceptions swallowed.
 */
using UnityEngine;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace PriviZo.InputEvent
{
    public class KeyboardManager
    {
        private static KeyboardManager instance = null;
        private static readonly object locker = new object();

        /// <summary>
        /// Double-checked locking: the unlocked null test avoids taking the lock once the instance
        /// exists, and the second test inside the lock stops two threads that both saw null from
        /// each creating an instance.
        /// </summary>
        public static KeyboardManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new KeyboardManager();
                        }
                    }
                }
                return instance;
            }
        }

        #region field and property

        /// <summary>
        /// Modifier keys, polled first; after construction this holds only Control, Shift and Alt,
        /// left and right.
        /// </summary>
        private List<KeyCode> listControlKeys = new List<KeyCode>();
        private List<KeyCode> listMouseKeys = new List<KeyCode>();
        /// <summary>
        /// Every KeyCode value outside the modifier and mouse lists, filled once in the
        /// constructor.
        /// </summary>
        private List<KeyCode> listListenerKeys = new List<KeyCode>();
        
        /// <summary>
        /// Each registration is wrapped in its own entry, so the same delegate added twice is
        /// stored and called twice.
        /// </summary>
        private List<EventListenerInfo> listKeyboardEvents = new List<EventListenerInfo>();
        #endregion

        private KeyboardManager()
        {

            //init all the keys that can write as listener
            listControlKeys.Add(KeyCode.LeftControl);
            listControlKeys.Add(KeyCode.RightControl);
            listControlKeys.Add(KeyCode.LeftShift);
            listControlKeys.Add(KeyCode.RightShift);
            listControlKeys.Add(KeyCode.LeftAlt);
            listControlKeys.Add(KeyCode.RightAlt);
            listControlKeys.Add(KeyCode.LeftCommand);
            listControlKeys.Add(KeyCode.RightCommand);

            //mouse keys
            listMouseKeys.Add(KeyCode.Mouse0);
            listMouseKeys.Add(KeyCode.Mouse1);
            listMouseKeys.Add(KeyCode.Mouse2);
            listMouseKeys.Add(KeyCode.Mouse3);
            listMouseKeys.Add(KeyCode.Mouse4);
            listMouseKeys.Add(KeyCode.Mouse5);
            listMouseKeys.Add(KeyCode.Mouse6);

            //init listen keys
            KeyCode[] arr = System.Enum.GetValues(typeof(KeyCode)) as KeyCode[];
            for (int i = 0; i < arr.Length; i++)
            {
               KeyCode key = arr[i];
                bool isExist = false;
                for (int j = 0; j < listControlKeys.Count; j++)
                {
                    KeyCode _c = listControlKeys[j];
                    if (_c == key)
                    {
                        isExist = true;
                        break;
                    }
                }

                for (int j = 0; j < listMouseKeys.Count; j++)
                {
                    KeyCode _c = listMouseKeys[j];
                    if (_c == key)
                    {
                        isExist = true;
                        break;
                    }
                }

                if (!isExist)
                {
                    if (!listListenerKeys.Contains(key))
                    {
                        listListenerKeys.Add(key);
                    }
                }
            }

            // 删除LeftCommand RightCommand
            if (listControlKeys.Contains(KeyCode.LeftCommand))
            {
                // These removals run after the catch-all list was built while both Command keys
                // were still in the modifier list, so they end up in no list and DealKeyboardEvent
                // never polls them.
                listControlKeys.Remove(KeyCode.LeftCommand);
            }
            if (listControlKeys.Contains(KeyCode.RightCommand))
            {
                listControlKeys.Remove(KeyCode.RightCommand);
            }
        }

        /// <summary>
        /// No duplicate check; the listener is called once per Add.
        /// </summary>
        public void AddKeyboardEventListener(KeyboardEventListener newlistener)
        {
            EventListenerInfo info = new EventListenerInfo();
            info.listener = newlistener;
            listKeyboardEvents.Add(info);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet visited; every entry whose
        /// delegate equals the argument is removed.
        /// </summary>
        public void RemoveKeyboardEventListener(KeyboardEventListener listener)
        {
            for (int i = listKeyboardEvents.Count - 1; i >= 0; i--)
            {
                EventListenerInfo _listener = listKeyboardEvents[i];
                if (_listener != null && _listener.listener != null && _listener.listener == listener)
                {
                    _listener.listener -= listener;
                    listKeyboardEvents.RemoveAt(i);
                }

            }
        }

        #region keyboard action
        /// <summary>
        /// Snapshot of the previous polled frame; null when that frame had no key down, up or held.
        /// </summary>
        private KeyboardState lastKeyboardState = null;

        /// <summary>
        /// Sent to keyboard listeners. keys, downKeys and upKeys are the manager's own reused
        /// lists, which are cleared at the start of the next DealKeyboardEvent call, so a listener
        /// that keeps them must copy them.
        /// </summary>
        public class ResonseInfo
        {
            public List<KeyCode> keys;
            public List<KeyCode> downKeys;
            public List<KeyCode> upKeys;
            public bool isKeyDown = false;
            public bool isKeyUp = false;
            public bool isKeyPress = false;
        }

        /// <summary>
        /// realtimeSinceStartup at the last change of keyboard state, or at the last frame with no
        /// keys; the press interval is measured from it.
        /// </summary>
        private float m_fLastPressedTime = 0;
        //按键响应时间间隔(秒)
        private float pressResponseInterval = 0.35f;

        //check all keys
        internal void DealKeyboardEvent()
        {
            // Runs once per frame from StandaloneInputModuleEx.Process; the three buffers are
            // reused and emptied here first.
            listCurrentDealKeys.Clear();
            listCurrentDownKeys.Clear();
            listCurrentUpKeys.Clear();

            // With no listeners nothing is polled, and lastKeyboardState and m_fLastPressedTime
            // keep their old values.
            if (listKeyboardEvents.Count > 0)
            {
                bool isKeyDown = false;
                bool isKeyUp = false;
                bool isKeyPress = false;

                //判组合键
                for (int i = 0; i < listControlKeys.Count; i++)
                {
                    // Per key, down wins over up and up over held; a key in any of the three
                    // states goes into listCurrentDealKeys, so the deal list is the union of down,
                    // up and held keys. The same pattern repeats below for mouse and other keys.
                    KeyCode keycode = listControlKeys[i];
                    if (Input.GetKeyDown(keycode))
                    {
                        listCurrentDealKeys.Add(keycode);
                        listCurrentDownKeys.Add(keycode);
                        isKeyDown = true;
                    }
                    else if (Input.GetKeyUp(keycode))
                    {
                        listCurrentDealKeys.Add(keycode);
                        listCurrentUpKeys.Add(keycode);
                        isKeyUp = true;
                    }
                    else if (Input.GetKey(keycode))
                    {
                        listCurrentDealKeys.Add(keycode);
                    }
                }

                for (int i = 0; i < listMouseKeys.Count; i++)
                {
                    KeyCode keycode = listMouseKeys[i];
                    if (Input.GetKeyDown(keycode))
                    {
                        listCurrentDealKeys.Add(keycode);
                        listCurrentDownKeys.Add(keycode);
                        isKeyDown = true;
                    }
                    else if (Input.GetKeyUp(keycode))
                    {
                        listCurrentDealKeys.Add(keycode);
                        listCurrentUpKeys.Add(keycode);
                        isKeyUp = true;
                    }
                    else if (Input.GetKey(keycode))
                    {
                        listCurrentDealKeys.Add(keycode);
                    }
                }

                for (int i = 0; i < listListenerKeys.Count; i++)
                {
                    KeyCode keycode = listListenerKeys[i];
                    if (Input.GetKeyDown(keycode))
                    {
                        listCurrentDealKeys.Add(keycode);
                        listCurrentDownKeys.Add(keycode);
                        isKeyDown = true;
                    }
                    else if (Input.GetKeyUp(keycode))
                    {
                        listCurrentDealKeys.Add(keycode);
                        listCurrentUpKeys.Add(keycode);
                        isKeyUp = true;
                    }
                    else if (Input.GetKey(keycode))
                    {
                        listCurrentDealKeys.Add(keycode);
                    }
                }
                //过滤没多大意义的键 只有在时间间隔之内更换才不响应
                if (listCurrentDealKeys.Count > 0)
                {
                    // The constructor copies the three lists, so clearing the buffers next frame
                    // leaves this snapshot intact.
                    KeyboardState curState = new KeyboardState(listCurrentDealKeys, listCurrentDownKeys, listCurrentUpKeys);

                    // 1 when the all-key, down and up sets all match last frame's, 0 when any
                    // differs or there is no previous state.
                    int diffY = curState.CompareTo(lastKeyboardState);
                    
                    bool isCanResponse = false;

                    float deltatime = UnityEngine.Time.realtimeSinceStartup - m_fLastPressedTime;

                    // Unchanged state, such as a key still held: silent until
                    // pressResponseInterval has passed since the last change, then reported as a
                    // press every frame, because the timer is only reset when the state changes.
                    if (diffY == 1)
                    {
                        //在重新计算时间间隔  
                        if (deltatime >= pressResponseInterval)
                        {
                            isKeyPress = true;
                            isCanResponse = true;
                        }
                    }
                    else
                    {
                        isCanResponse = true;//比较不一致
                        //两次数据比较一致去判断
                        if (!isKeyDown && !isKeyUp)
                        {
                            // Frames with a down or up edge always respond; only frames with held
                            // keys alone are filtered below.
                            if (lastKeyboardState != null)
                            {
                                //两次数据严格一致
                                if (lastKeyboardState.CompareKeys(lastKeyboardState.listCurrentDealKeys, curState.listCurrentDealKeys))
                                {
                                    //构成长按
                                    if (lastKeyboardState.listCurrentDownKeys.Count > 0 && curState.listCurrentDownKeys.Count == 0)
                                    {
                                        // Worked case: A goes down at frame 1 (down list [A], sent
                                        // as a key down). At frame 2 A is still held, the all-key
                                        // sets match but the down lists differ, so diffY is 0 and
                                        // this branch suppresses the frame. From frame 3 the state
                                        // is unchanged and the diffY == 1 branch applies, timing
                                        // from frame 2.
                                        isCanResponse = false;

                                    }
                                }
                                //只是按住的按键 组合减少
                                else if (ContainsList(lastKeyboardState.listCurrentDealKeys, curState.listCurrentDealKeys))
                                {
                                    //如果按下的时间大于响应间隔触发按钮
                                    if (deltatime >= pressResponseInterval)
                                    {
                                        // The held set shrank to a subset of last frame's, for
                                        // example Shift+A to Shift on the frame after A's up
                                        // frame. The interval is measured from the last change,
                                        // usually that up frame just before, so this is normally
                                        // suppressed.
                                        isKeyPress = true;
                                        isCanResponse = true;
                                    }
                                    //小于则长按响应
                                    else
                                    {
                                        isKeyPress = false;
                                        isCanResponse = false;
                                    }
                                }
                            }
                        }
                    }
                    if (isCanResponse)
                    {
                        ResonseInfo info = new ResonseInfo();
                        info.keys = listCurrentDealKeys;
                        info.isKeyDown = isKeyDown;
                        info.downKeys = listCurrentDownKeys;
                        info.isKeyUp = isKeyUp;
                        info.upKeys = listCurrentUpKeys;
                        info.isKeyPress = isKeyPress;
                        // All listeners share one info object. The loop runs over a copy of the
                        // registrations so a listener may add or remove listeners during the call,
                        // and an exception from one listener is discarded so the rest still run.
                        EventListenerInfo[] listenerArray = listKeyboardEvents.ToArray();
                        for (int i = 0; i < listenerArray.Length; i++)
                        {
                            EventListenerInfo _listener = listenerArray[i];
                            if (_listener != null && _listener.listener != null)
                            { 
                                try
                                {
                                    _listener.listener(info);
                                }
                                catch
                                {
                                }
                            }
                        }

                    }

                    // Only a changed state restarts the interval timer; a repeated state leaves it
                    // running so the press check under diffY == 1 can fire.
                    if (diffY == 0)
                    {
                        m_fLastPressedTime = UnityEngine.Time.realtimeSinceStartup;
                    }

                    lastKeyboardState = curState;
                }
                else
                {
                    // No key down, up or held: the next key starts from a null previous state, so
                    // it always compares as changed.
                    lastKeyboardState = null;
                    m_fLastPressedTime = UnityEngine.Time.realtimeSinceStartup;

                }
            }
        }
        

        public delegate void KeyboardEventListener(ResonseInfo eventinfo);

        protected class EventListenerInfo
        {
            public KeyboardEventListener listener;
        }
        /// <summary>
        /// Per-frame buffers filled by DealKeyboardEvent and handed to listeners by reference.
        /// </summary>
        List<KeyCode> listCurrentDealKeys = new List<KeyCode>();
        List<KeyCode> listCurrentDownKeys = new List<KeyCode>();
        List<KeyCode> listCurrentUpKeys = new List<KeyCode>();

        #endregion

        #region Responsetool func
        /// <summary>
        /// True when bigList is at least as long and holds every element of smallList, in any
        /// order; an empty smallList is always contained. Example: [LeftShift, A] contains
        /// [LeftShift], but [LeftShift] does not contain [LeftShift, A].
        /// </summary>
        private bool ContainsList(List<KeyCode> bigList, List<KeyCode> smallList)
        {
            bool isContain = true;
            if (bigList.Count >= smallList.Count)
            {
                for (int i = 0; i < smallList.Count; i++)
                {
                    if (!bigList.Contains(smallList[i]))
                    {
                        isContain = false;
                        break;
                    }
                }
            }
            else
            {
                isContain = false;
            }
            return isContain;
        }
        #endregion
    }

    /// <summary>
    /// Copy of one frame's all-key, down and up lists. Its CompareTo is an equality test, not an
    /// ordering: it never returns a negative value.
    /// </summary>
    internal class KeyboardState : System.IComparable
    {
        public List<KeyCode> listCurrentDealKeys = new List<KeyCode>();
        public List<KeyCode> listCurrentDownKeys = new List<KeyCode>();
        public List<KeyCode> listCurrentUpKeys = new List<KeyCode>();

        public KeyboardState(List<KeyCode> dealKeys, List<KeyCode> downKeys, List<KeyCode> upKeys)
        {
            listCurrentDealKeys.AddRange(dealKeys);
            listCurrentDownKeys.AddRange(downKeys);
            listCurrentUpKeys.AddRange(upKeys);
        }

        /// <summary>
        /// Returns 1 when y is a KeyboardState whose three lists each match this one's by
        /// CompareKeys, and 0 otherwise, including for null.
        /// </summary>
        public int CompareTo(object y)
        {
            int ret = 0;
            if (y != null && y is KeyboardState)
            {
                KeyboardState state = y as KeyboardState;
                bool isHaveneSame = true;
                bool isHavendSame = true;
                bool isHavenuSame = true;
                isHaveneSame = CompareKeys(listCurrentDealKeys, state.listCurrentDealKeys);
                isHavendSame = CompareKeys(listCurrentDownKeys, state.listCurrentDownKeys);
                isHavenuSame = CompareKeys(listCurrentUpKeys, state.listCurrentUpKeys);
                if (isHaveneSame && isHavendSame && isHavenuSame)
                {
                    ret = 1;
                }
            }
            return ret;

        }

        /// <summary>
        /// Order-insensitive match: equal counts and every element of comparekeys present in keys;
        /// both null counts as the same, one null as different. The lists built here hold each key
        /// at most once, so this amounts to set equality, e.g. [LeftShift, A] matches [A,
        /// LeftShift].
        /// </summary>
        public bool CompareKeys(List<KeyCode> keys, List<KeyCode> comparekeys)
        {
            bool bsame = false;
            if (keys != null && comparekeys != null)
            {
                if (keys.Count == comparekeys.Count)
                {
                    bool beComare = false;
                    for (int i = 0; i < comparekeys.Count; i++)
                    {
                        if (!keys.Contains(comparekeys[i]))
                        {
                            beComare = true;
                            break;
                        }
                    }
                    if (!beComare)
                    {
                        bsame = true;
                    }
                }
            }
            else if (keys == null && comparekeys == null)
            {
                bsame = true;
            }
            return bsame;
        }

        /// <summary>
        /// Debug text listing the three lists, each key followed by a space.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder dealBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < listCurrentDealKeys.Count; i++)
            {
                dealBuilder.Append(listCurrentDealKeys[i] + " ");
            }
            System.Text.StringBuilder downBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < listCurrentDownKeys.Count; i++)
            {
                downBuilder.Append(listCurrentDownKeys[i] + " ");
            }
            System.Text.StringBuilder upBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < listCurrentUpKeys.Count; i++)
            {
                upBuilder.Append(listCurrentUpKeys[i] + " ");
            }
            string output = string.Format("keys {0} downKeys {1} upKeys {2}", dealBuilder, downBuilder, upBuilder);
            return output;
        }
    }
}
