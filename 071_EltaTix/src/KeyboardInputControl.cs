/*
 * Routes raw keyboard events to registered shortcut handlers, except while a UI text or dropdown
 * control owns the keyboard. The constructor subscribes to KeyboardManager key events and to
 * composition strings from ListenTextKeyboard, so the first Instance access starts listening. For
 * each key event it first works out the "hung up" state from the selected or pressed UI object.
 * When the keyboard is free, it copies the event into a ShortcutKeysResonseinfo, normalizes its
 * key list to the main key plus held modifiers, and calls the per-GameObject callbacks and then
 * the global callbacks. Either way, the hung-up state also pauses or resumes Text3D input.
 */
using System;
using System.Collections.Generic;
using PriviZo.InputEvent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class KeyboardInputControl
    {
        private static KeyboardInputControl instance = null;
        private static object locker = new object();

        public static KeyboardInputControl Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new KeyboardInputControl();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// One callback per GameObject. A null callback may be stored but is skipped on dispatch.
        /// </summary>
        private Dictionary<GameObject, Action<ShortcutKeysResonseinfo>> dicKeyboardActions = new Dictionary<GameObject, Action<ShortcutKeysResonseinfo>>();

        /// <summary>
        /// Global callbacks, run after the per-GameObject ones on each event.
        /// </summary>
        private List<Action<ShortcutKeysResonseinfo>> listShortcutKeysFunc = new List<Action<ShortcutKeysResonseinfo>>();

        private List<KeyCode> listControlKeys = new List<KeyCode>();
        private List<KeyCode> listNormalKeys = new List<KeyCode>();

        /// <summary>
        /// Remembers the last key that arrived alone as a non-modifier press. A modifier pressed
        /// while that key is still held can then be reported together with it.
        /// </summary>
        private KeyCode LastNormalKey = KeyCode.None;

        private StandaloneInputModuleEx _standaloneInputModule;

        private bool _isHangUpKeyboard = false;

        public bool isHangUpKeyboard { get { return _isHangUpKeyboard; } }

        private KeyboardInputControl()
        {
            KeyboardManager.Instance.AddKeyboardEventListener(OnKeyboardEventListener);
            ListenTextKeyboard.Instance.onInputString += OnInputCompositionString;

            SetControlKeys();
        }

        ~KeyboardInputControl()
        {
            KeyboardManager.Instance.RemoveKeyboardEventListener(OnKeyboardEventListener);
            ListenTextKeyboard.Instance.onInputString -= OnInputCompositionString;
        }


        /// <summary>
        /// Registering the same GameObject again replaces its callback instead of adding a second
        /// one.
        /// </summary>
        public void AddResponseKeyboardTarget(GameObject gameobject, Action<ShortcutKeysResonseinfo> action = null)
        {
            lock (dicKeyboardActions)
            {
                if (gameobject != null)
                {
                    if (!dicKeyboardActions.ContainsKey(gameobject))
                    {
                        dicKeyboardActions.Add(gameobject, action);
                    }
                    else
                    {
                        dicKeyboardActions[gameobject] = action;
                    }
                }
            }
        }

        /// <summary>
        /// Delegate equality decides duplicates, so the same method on the same target is added
        /// only once.
        /// </summary>
        public void AddResponseKeyboardTarget(Action<ShortcutKeysResonseinfo> action)
        {
            lock (listShortcutKeysFunc)
            {
                if (listShortcutKeysFunc != null)
                {
                    if (!listShortcutKeysFunc.Contains(action))
                    {
                        listShortcutKeysFunc.Add(action);
                    }
                }
            }
        }

        public void RemoveResponseKeyboardTarget(GameObject gameobject)
        {
            lock (dicKeyboardActions)
            {
                if (gameobject != null)
                {
                    if (dicKeyboardActions.ContainsKey(gameobject))
                    {
                        dicKeyboardActions.Remove(gameobject);
                    }
                }
            }
        }

        public void RemoveResponseKeyboardTarget(Action<ShortcutKeysResonseinfo> action)
        {
            lock (listShortcutKeysFunc)
            {
                if (listShortcutKeysFunc != null)
                {
                    if (listShortcutKeysFunc.Contains(action))
                    {
                        listShortcutKeysFunc.Remove(action);
                    }
                }
            }
        }

        /// <summary>
        /// Callbacks are copied out under the lock and invoked after it is released, so a callback
        /// can add or remove GameObject targets without changing the dictionary during enumeration.
        /// </summary>
        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            _isHangUpKeyboard = HangUpBeyboard();
            if (!_isHangUpKeyboard)
            {
                List<Action<ShortcutKeysResonseinfo>> listItems = new List<Action<ShortcutKeysResonseinfo>>();
                lock (dicKeyboardActions)
                {

                    foreach (var item in dicKeyboardActions.Keys)
                    {
                        if (null != item)
                        {
                            if (dicKeyboardActions[item] != null)
                            {
                                try
                                {
                                    listItems.Add(dicKeyboardActions[item]);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }

                // The info object is built only when at least one callback is registered.
                if (listItems.Count > 0 || listShortcutKeysFunc.Count > 0)
                {
                    ShortcutKeysResonseinfo info = new ShortcutKeysResonseinfo();
                    DealInfo(info, eventinfo);
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        listItems[i](info);
                    }
                    for (int i = 0; i < listShortcutKeysFunc.Count; i++)
                    {
                        listShortcutKeysFunc[i](info);
                    }
                }
            }

            // Runs whether or not callbacks ran, so Text3D input stays paused exactly while the
            // keyboard is hung up.
            if (Text3DInputUtility.Instance.input != null)
            {
                Text3DInputUtility.Instance.input.isPauseInput = _isHangUpKeyboard;
            }

        }

        /// <summary>
        /// Returns true when keyboard input belongs to a UI control. That covers a focused
        /// InputField, a Dropdown whose "Dropdown List" child exists, and a selected "Blocker"
        /// object that has a Canvas, which is what UGUI Dropdown creates while its list is open.
        /// With no EventSystem selection, it falls back to the left mouse button's pointerPress,
        /// then lastPress.
        /// </summary>
        private bool HangUpBeyboard()
        {
            bool bIsHang = false;
            GameObject currentSelectObj = null;
            if(EventSystem.current!=null)
            {
                currentSelectObj = EventSystem.current.currentSelectedGameObject;
            }
            if(currentSelectObj == null)
            {
                StandaloneInputModuleEx standaloneInputModuleEx = GetInputModule();
                if (standaloneInputModuleEx != null)
                {
                    PointerEventData pointerEventData = standaloneInputModuleEx.GetPointerEventData(PointerInputModule.kMouseLeftId);
                    if (pointerEventData != null)
                    {
                        if (pointerEventData.pointerPress)
                        {
                            currentSelectObj = pointerEventData.pointerPress;
                        }
                        else if (pointerEventData.lastPress)
                        {
                            currentSelectObj = pointerEventData.lastPress;
                        }
                    }
                }
            }
            // While AIManager reports editing, no UI check runs and the result stays false.
            if (currentSelectObj && !AIManager.Instance.IsEditing())
            {
                InputField tempInput = currentSelectObj.GetComponent<InputField>();
                if (tempInput != null && tempInput.isFocused)
                {
                    bIsHang = true;
                }
                if (!bIsHang)
                {
                    Dropdown drop = currentSelectObj.GetComponentInParent<Dropdown>();
                    if (drop == null)
                    {
                        if (currentSelectObj.name == "Blocker" && currentSelectObj.GetComponent<Canvas>() != null)
                        {
                            bIsHang = true;
                        }
                    }
                    else
                    {
                        bIsHang = drop.transform.Find("Dropdown List") != null;
                    }
                }

            }
            return bIsHang;
        }

        /// <summary>
        /// The key lists are copied by reference, then ResetKeys replaces info.keys with a new list
        /// and leaves downKeys and upKeys shared with the source event.
        /// </summary>
        private void DealInfo(ShortcutKeysResonseinfo info, KeyboardManager.ResonseInfo eventinfo)
        {
            info.isKeyDown = eventinfo.isKeyDown;
            info.isKeyUp = eventinfo.isKeyUp;
            info.isKeyPress = eventinfo.isKeyPress;

            info.downKeys = eventinfo.downKeys;
            info.upKeys = eventinfo.upKeys;
            info.keys = eventinfo.keys;

            ResetKeys(ref info);
        }

        /// <summary>
        /// Applies only to key-down or key-press events without key-up. The result is the main key,
        /// followed by every modifier in the current keys. Ctrl then C down gives downKeys
        /// [LeftControl, C] and keys [C, LeftControl]. C held, then Ctrl down, gives downKeys
        /// [LeftControl], so LastNormalKey C is restored, again yielding [C, LeftControl]. If two
        /// non-modifier keys go down together, no main key is added.
        /// </summary>
        private void ResetKeys(ref ShortcutKeysResonseinfo sinfo)
        {
            List<KeyCode> keys = new List<KeyCode>();
            List<KeyCode> controlKeys = new List<KeyCode>();
            List<KeyCode> normalKeys = new List<KeyCode>();

            if ((sinfo.isKeyDown || sinfo.isKeyPress) && !sinfo.isKeyUp)
            {
                if (sinfo.isKeyDown)
                {
                    KeyCode keyDown = KeyCode.None;
                    if (sinfo.downKeys != null && sinfo.downKeys.Count > 1)
                    {
                        SortKeys(sinfo.downKeys, ref controlKeys, ref normalKeys);
                        if (normalKeys.Count == 1)
                        {
                            keyDown = normalKeys[0];
                            keys.Add(keyDown);

                            LastNormalKey = keyDown;
                        }
                    }
                    else if (sinfo.downKeys != null && sinfo.downKeys.Count == 1)
                    {
                        SortKeys(sinfo.downKeys, ref controlKeys, ref normalKeys);
                        if (normalKeys.Count == 1)
                        {
                            keyDown = normalKeys[0];
                            keys.Add(keyDown);

                            LastNormalKey = keyDown;
                        }
                        else if (normalKeys.Count == 0)
                        {
                            if (LastNormalKey != KeyCode.None)
                            {
                                if (sinfo.keys.Contains(LastNormalKey))
                                {
                                    keys.Add(LastNormalKey);
                                }
                            }
                        }
                    }
                }
                if (sinfo.isKeyPress)
                {
                    if (sinfo.keys != null && sinfo.keys.Count > 0)
                    {
                        SortKeys(sinfo.keys, ref controlKeys, ref normalKeys);
                        if (LastNormalKey != KeyCode.None)
                        {
                            if (normalKeys != null && normalKeys.Contains(LastNormalKey))
                            {
                                keys.Add(LastNormalKey);
                            }
                        }
                    }
                }

                // The final split of the full held set supplies the modifiers that are appended
                // after the main key.
                SortKeys(sinfo.keys, ref controlKeys, ref normalKeys);
                keys.AddRange(controlKeys);
                sinfo.keys = keys;
            }



        }

        /// <summary>
        /// Splits a key list in its original order into modifiers, meaning those listed in
        /// listControlKeys, and all other keys. Both output lists are cleared first, and a null
        /// input leaves them empty.
        /// </summary>
        private void SortKeys(List<KeyCode> originKeys, ref List<KeyCode> controlKeys, ref List<KeyCode> normalKeys)
        {
            controlKeys.Clear();
            normalKeys.Clear();

            for (int i = 0; i < originKeys?.Count; i++)
            {
                for (int j = 0; j < listControlKeys.Count; j++)
                {
                    if (originKeys[i] == listControlKeys[j])
                    {
                        controlKeys.Add(originKeys[i]);
                        break;
                    }
                }
            }
            for (int i = 0; i < originKeys?.Count; i++)
            {
                bool has = false;
                for (int j = 0; j < controlKeys?.Count; j++)
                {
                    if (originKeys[i] == controlKeys[j])
                    {
                        has = true;
                    }
                }
                if (!has)
                {
                    normalKeys.Add(originKeys[i]);
                }
            }

        }

        /// <summary>
        /// Builds the modifier table and its complement. The Command keys are present while the
        /// complement is built, so they are left out of listNormalKeys. They are removed
        /// afterwards, so listControlKeys ends with the six Alt, Control and Shift keys, and
        /// SortKeys treats Command as an ordinary key.
        /// </summary>
        private void SetControlKeys()
        {
            listControlKeys.Add(KeyCode.LeftAlt);
            listControlKeys.Add(KeyCode.LeftControl);
            listControlKeys.Add(KeyCode.LeftCommand);
            listControlKeys.Add(KeyCode.LeftShift);

            listControlKeys.Add(KeyCode.RightAlt);
            listControlKeys.Add(KeyCode.RightControl);
            listControlKeys.Add(KeyCode.RightCommand);
            listControlKeys.Add(KeyCode.RightShift);

            KeyCode[] allCode = (KeyCode[])System.Enum.GetValues(typeof(KeyCode));
            for (int i = 0; i < allCode.Length; i++)
            {
                KeyCode item = allCode[i];
                bool has = false;
                for (int j = 0; j < listControlKeys.Count; j++)
                {
                    KeyCode controlKey = listControlKeys[j];
                    if (controlKey == item)
                    {
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    // The Contains check stores each enum value only once.
                    if (!listNormalKeys.Contains(item))
                    {
                        listNormalKeys.Add(item);
                    }
                }
            }
            if (listControlKeys.Contains(KeyCode.RightCommand))
            {
                listControlKeys.Remove(KeyCode.RightCommand);
            }
            if (listControlKeys.Contains(KeyCode.LeftCommand))
            {
                listControlKeys.Remove(KeyCode.LeftCommand);
            }
        }
        /// <summary>
        /// The search runs again only while the cached reference compares null, which includes
        /// after a destroyed module.
        /// </summary>
        private StandaloneInputModuleEx GetInputModule()
        {

            if (_standaloneInputModule == null)
            {
                _standaloneInputModule = GameObject.FindObjectOfType<StandaloneInputModuleEx>();
            }
            return _standaloneInputModule;
        }

        /// <summary>
        /// Composition strings refresh only the hung-up state and the Text3D pause. No shortcut
        /// callbacks run for them.
        /// </summary>
        private void OnInputCompositionString(string inputString)
        {
            _isHangUpKeyboard = HangUpBeyboard();
            if (Text3DInputUtility.Instance.input != null)
            {
                Text3DInputUtility.Instance.input.isPauseInput = _isHangUpKeyboard;
            }
        }
    }

    /// <summary>
    /// Carries the same fields as KeyboardManager.ResonseInfo as its own type for shortcut
    /// callbacks.
    /// </summary>
    public class ShortcutKeysResonseinfo : KeyboardManager.ResonseInfo
    {
    }
}
