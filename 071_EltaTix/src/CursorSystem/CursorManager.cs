/*
 * Chooses the mouse cursor from a priority-ordered list of requests. Enqueue and Dequeue keep
 * _cursorQueue sorted by descending priority, with equal priorities in arrival order, and each
 * change shows the head entry through SetCursor. SetCursor draws OS_ styles by copying pixels from
 * the native HardCursor library into a texture; mapped styles come from textures in an asset
 * bundle. While the mouse is over UI, the head entry's enterUIAction may supply a temporary
 * cursor, queued one priority higher and withdrawn on exit or on the next cursor change. Init
 * seeds an Arrow entry and hooks UI enter and exit events, and ReleaseSelf undoes the hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using Autofac;
using ND3DPPTCommon;
using SylaTec;


namespace EltaTix.CursorSystem
{
    public class CursorManager
    {
        /// <summary>
        /// Index 0 is always the entry being shown; lower indexes hold higher priorities.
        /// </summary>
        private  static  List<CursorInfo>                     _cursorQueue =  new List<CursorInfo>();
        /// <summary>
        /// Maps each custom style to its bundle image and hotspot; InitCursor fills it on first
        /// use.
        /// </summary>
        private  static  Dictionary<CursorStyle, CursorSetting> _cursorNames =  new Dictionary<CursorStyle, CursorSetting>();

        /// <summary>
        /// 当前显示的鼠标类型
        /// </summary>
        private static CursorStyle _showCursorStyle = CursorStyle.Normal;

        /// <summary>
        /// 当前显示的鼠标类型
        /// </summary>
        public CursorStyle showCursorStyle
        {
            // Instance property reading static state, so every CursorManager instance reports the
            // same style.
            get { return _showCursorStyle; }
        }

        /// <summary>
        /// 鼠标在UI上时的光标类型
        /// </summary>
        private static CursorStyle _mouseInUICursorStyle = CursorStyle.Normal;

        /// <summary>
        /// 是否正在显示 鼠标在UI上的光标
        /// </summary>
        private static bool _isShowingMouseInUICursor = false;

        public static void Init()
        {
            // The Arrow entry at priority -1 is the base; any request at priority 0 or above sorts
            // ahead of it.
            Enqueue(new CursorInfo() { cursorStyle = CursorStyle.Arrow, priority = -1 });
            /// 进入\退出 UI事件
            DependencyInjection.Container.Resolve<EnterAndExitUI>().onMouseEnterUIAction += OnMouseEnterUI;
            // Init requires an EnterAndExitUI registration in the container; calling it twice
            // subscribes the handlers twice.
            DependencyInjection.Container.Resolve<EnterAndExitUI>().onMouseExitUIAction  += OnMouseExitUI;
        }


        public static void ReleaseSelf()
        {
            // Calls the native library's Release before the UI event handlers are removed.
            Release();

            /// 退出 UI事件
            DependencyInjection.Container.Resolve<EnterAndExitUI>().onMouseEnterUIAction -= OnMouseEnterUI;
            DependencyInjection.Container.Resolve<EnterAndExitUI>().onMouseExitUIAction  -= OnMouseExitUI;
        }

        /// <summary>
        /// 优先级高的会覆盖优先级低的光标类型
        /// 添加光标类型. 同级则插入到队尾, 删除同级的老类型；添加高级类型删除低级类型
        /// </summary>
        public static void Enqueue(CursorInfo cursorInfo)
        {
            bool isEnqueue = true;
            /// 如果已经加入,则不再加入
            for (int i = 0; i < _cursorQueue.Count; i++)
            {
                // For an existing entry of the same style, a priority at least as high rejects the
                // new request, and a lower one is removed. E.g. with Hand at 2 queued, Hand at 1
                // is dropped, while Hand at 3 removes the old entry and is inserted.
                if (_cursorQueue[i].cursorStyle == cursorInfo.cursorStyle)
                {
                    if (_cursorQueue[i].priority >= cursorInfo.priority)
                    {
                        isEnqueue = false;
                        break;
                    }
                    else if (_cursorQueue[i].priority < cursorInfo.priority)
                    {
                        _cursorQueue.RemoveAt(i);
                        continue;
                    }
                }
            }

            if (isEnqueue)
            {
                // With a bound object, disabling or destroying that object later removes every
                // entry bound to it.
                if (cursorInfo.bindObj != null)
                {
                    /// 添加监听. 和界面联动启用光标功能
                    /// 优化内存释放(不使用时的销毁界面会消除此光标)
                    CursorObjectListener listen = (cursorInfo.bindObj.GetOrAddComponent<CursorObjectListener>());
                    // Unsubscribing first means repeated requests bound to the same object leave
                    // only one handler.
                    listen.onDisableAction -= OnCursorObjectDisable;
                    listen.onDisableAction += OnCursorObjectDisable;
                }


                ///优先级排序
                bool isInsert = false;

                ///先找同级，插入到同级的队尾
                for (int i = _cursorQueue.Count - 1; i >= 0; i--)
                {
                    if (_cursorQueue[i].priority == cursorInfo.priority)
                    {
                        _cursorQueue.Insert(i + 1, cursorInfo);
                        isInsert = true;
                        break;
                    }
                }

                /// 再插入到比自己小的第一个考前的位置
                if (!isInsert)
                {
                    // With no equal priority, the entry goes after the last higher one; e.g. [A 2,
                    // Arrow -1] plus D 0 stops at A and gives [A 2, D 0, Arrow -1].
                    for (int i = _cursorQueue.Count - 1; i >= 0; i--)
                    {
                        if (_cursorQueue[i].priority > cursorInfo.priority)
                        {
                            _cursorQueue.Insert(i + 1, cursorInfo);
                            isInsert = true;
                            break;
                        }
                    }
                    if (!isInsert)
                    {
                        // Nothing outranks the new entry, so it becomes the head.
                        _cursorQueue.Insert(0, cursorInfo);
                    }
                }

                /// 显示
                SetCursor(_cursorQueue[0].cursorStyle);
            }
        }

        /// <summary>
        /// 移除指定类型的光标
        /// </summary>
        public static void Dequeue(CursorStyle cursorStyle)
        {
            // Removes every entry of this style, whatever its priority or bound object; the index
            // advances only when nothing was removed at it.
            for (int i = 0; i < _cursorQueue.Count; )
            {
                if (_cursorQueue[i].cursorStyle == cursorStyle)
                {
                    _cursorQueue.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            /// 显示队首
            CursorStyle show = CursorStyle.Arrow;
            // An empty list falls back to Arrow, even though the seeded Arrow entry is then gone.
            if (_cursorQueue.Count > 0)
            {
                show = _cursorQueue[0].cursorStyle;
            }

            SetCursor(show);
        }

        /// <summary>
        /// 绑定到指定光标的UI对象被销毁时.. 光标也被销毁
        /// </summary>
        private static void OnCursorObjectDisable(GameObject obj)
        {
            // Fires from OnDisable, so deactivating the bound object drops its cursors just as
            // destroying it does.
            for (int i = 0; i < _cursorQueue.Count; )
            {
                if (_cursorQueue[i].bindObj == obj)
                {
                    _cursorQueue.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            /// 显示队首
            CursorStyle show = CursorStyle.Arrow;
            if (_cursorQueue.Count > 0)
            {
                show = _cursorQueue[0].cursorStyle;
            }
            SetCursor(show);
        }




        /// <summary>
        /// 鼠标进入UI
        /// </summary>
        private static void OnMouseEnterUI()
        {
            ShowUIMouseCursor();
        }

        /// <summary>
        /// 鼠标退出UI
        /// </summary>
        private static void OnMouseExitUI()
        {
            RemoveShowingUIMouseCursor();
        }


        /// <summary>
        /// 显示 鼠标在UI上的光标
        /// </summary>
        private static void ShowUIMouseCursor()
        {
            // Only the head entry's callback is asked; it returns true together with the style to
            // show while over UI.
            if (_cursorQueue.Count > 0 && _cursorQueue[0].enterUIAction != null)
            {
                if (_cursorQueue[0].enterUIAction(out CursorStyle cursorStyle))
                {
                    // Queued one priority above the current head and bound to the same object, so
                    // it becomes the new head; e.g. head at 3 gives a hover cursor at 4.
                    Enqueue(new CursorInfo() { cursorStyle = cursorStyle, bindObj = _cursorQueue[0].bindObj, priority = _cursorQueue[0].priority + 1 });
                    // Remembered so that leaving the UI can dequeue exactly this style.
                    _mouseInUICursorStyle = cursorStyle;
                    _isShowingMouseInUICursor = true;
                }
            }
        }

        /// <summary>
        /// 移除鼠标在UI时的光标
        /// </summary>
        private static void RemoveShowingUIMouseCursor()
        {
            /// 移除鼠标在UI上的光标
            if (_isShowingMouseInUICursor)
            {
                // Flags are cleared before Dequeue because Dequeue calls SetCursor, which would
                // otherwise try to remove the hover cursor again.
                CursorStyle style = _mouseInUICursorStyle;
                _mouseInUICursorStyle     = CursorStyle.Normal;
                _isShowingMouseInUICursor = false;

                Dequeue(style);
            }
        }


        /// <summary>
        /// 显示指定光标类型
        /// </summary>
        public static bool SetCursor(CursorStyle cursor)
        {
            // Returns false with no redraw when the requested style is already shown.
            if (_showCursorStyle != cursor)
            {
                // A real change first withdraws the hover cursor. That path runs SetCursor again
                // through Dequeue, and the assignment below then replaces whatever the nested call
                // showed.
                if (_isShowingMouseInUICursor)
                {
                    RemoveShowingUIMouseCursor();
                }

                _showCursorStyle = cursor;
                // OS_ styles map to system cursor IDs; every other style goes to the bundle
                // textures.
                if (ParseSystemCursor(cursor, out LPCSTR lpCursorName))
                {
                    ShowSystemCursor(lpCursorName, Vector2.zero);
                }
                else
                {
                    // The result is ignored. An unmapped style or failed load leaves tex null, and
                    // Cursor.SetCursor with a null texture restores the default cursor.
                    GetCursorTexture(cursor, out Texture2D tex, out Vector2 hotspot);
                    ShowCustomCursor(tex, hotspot);
                }


                // While still over UI, the hover callback of the new head is checked again, so the
                // hover cursor follows the change.
                if (DependencyInjection.Container.Resolve<EnterAndExitUI>().mouseHoverUI)
                {
                    ShowUIMouseCursor();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 显示 外部光标
        /// </summary>
        private static void ShowSystemCursor(LPCSTR lpCursorName, Vector2 hotspot)
        {
            int width  = 0;
            int height = 0;
            // The native call returns a pointer to raw pixels along with their width and height.
            var  ptr    = GetHardCursor((int)lpCursorName, out width, out height);

            // When the native call returns no pixels or a zero size, the current cursor is left
            // unchanged.
            if (ptr != IntPtr.Zero && width > 0 && height > 0)
            {
                var tex = new Texture2D(width, height, TextureFormat.RGBA32, false, false);
                // RGBA32 uses 4 bytes per pixel, so a 32x32 cursor reads 32*32*4 = 4096 bytes from
                // the pointer.
                tex.LoadRawTextureData(ptr, width * height * 4);

                // Apply uploads the loaded pixels so the texture can be used as a cursor.
                tex.Apply();

                ShowCustomCursor(tex, hotspot);
            }
        }

        /// <summary>
        /// 显示 C#光标
        /// </summary>
        private static void ShowCustomCursor(Texture2D texture, Vector2 hotspot)
        {
            // CursorMode.Auto uses a hardware cursor where the platform supports it and a software
            // cursor elsewhere.
            Cursor.SetCursor(texture, hotspot, CursorMode.Auto);
        }

        private static bool GetCursorTexture(CursorStyle cursor, out Texture2D texture, out Vector2 hotspot)
        {
            InitCursor();
            texture = null;
            hotspot = Vector2.zero;
            if (_cursorNames.TryGetValue(cursor, out CursorSetting setting))
            {
                // Every custom cursor comes from this one bundle, picked by the image name in its
                // setting.
                var path = System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + "cursor.ab");

                try
                {
                    var tex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(path, setting.imgName);
                    if (tex != null)
                    {
                        // The cursor is given an instantiated copy of the loaded texture, not the
                        // bundle asset itself.
                        texture = UnityEngine.Object.Instantiate(tex);
                    }

                    hotspot = setting.hotspot;
                    // Returns true for any mapped style once loading raises no exception, even
                    // when the texture came back null.
                    return true;
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
            return false;
        }


        /// <summary>
        /// Pairs a bundle image name with the click hotspot used for that cursor.
        /// </summary>
        private struct CursorSetting
        {
            public string  imgName;
            public Vector2 hotspot;
        }


        private static void InitCursor()
        {
            // Filled once; later calls see a non-empty table and skip.
            if (_cursorNames.Count == 0)
            {
                // Hotspots are pixel offsets from the texture's top-left, as Cursor.SetCursor
                // expects: Arrow and Drag_Arrow click at the corner, Hand at (4, 0),
                // Inverted_Cross at (16, 22) and most others at (16, 16).
                _cursorNames[CursorStyle.Arrow]                 = new CursorSetting() { imgName = "Arrow", hotspot                 = Vector2.zero };
                _cursorNames[CursorStyle.Cross]                 = new CursorSetting() { imgName = "Cross", hotspot                 = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Cross_big]             = new CursorSetting() { imgName = "Cross_big", hotspot             = new Vector2(16, 16) };
                _cursorNames[CursorStyle.FarNear]               = new CursorSetting() { imgName = "FarNear", hotspot               = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Far]                   = new CursorSetting() { imgName = "Far", hotspot                   = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Near]                  = new CursorSetting() { imgName = "Near", hotspot                  = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Inverted_Cross]        = new CursorSetting() { imgName = "Inverted_Cross", hotspot        = new Vector2(16, 22) };
                _cursorNames[CursorStyle.Rotate]                = new CursorSetting() { imgName = "Rotate", hotspot                = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Rotate_Anti_Clock]     = new CursorSetting() { imgName = "Rotate_Anti_Clock", hotspot     = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Rotate_Clockwise]      = new CursorSetting() { imgName = "Rotate_Clockwise", hotspot      = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Rotate_Hori]           = new CursorSetting() { imgName = "Rotate_Hori", hotspot           = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Rotate_Hori_Up]        = new CursorSetting() { imgName = "Rotate_Hori_Up", hotspot        = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Rotate_Vert]           = new CursorSetting() { imgName = "Rotate_Vert", hotspot           = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Rotate_Vert_Up]        = new CursorSetting() { imgName = "Rotate_Vert_Up", hotspot        = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Rotate_Vert_Down]      = new CursorSetting() { imgName = "Rotate_Vert_Down", hotspot      = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Size_NS]               = new CursorSetting() { imgName = "Size_NS", hotspot               = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Size_NWSE]             = new CursorSetting() { imgName = "Size_NWSE", hotspot             = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Size_WE]               = new CursorSetting() { imgName = "Size_WE", hotspot               = new Vector2(16, 16) };
                _cursorNames[CursorStyle.SizeAll]               = new CursorSetting() { imgName = "SizeAll", hotspot               = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Szie_NESW]             = new CursorSetting() { imgName = "Szie_NESW", hotspot             = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Drag_Arrow]            = new CursorSetting() { imgName = "Drag_Arrow", hotspot            = Vector2.zero };
                _cursorNames[CursorStyle.Input_H]               = new CursorSetting() { imgName = "Input_H", hotspot               = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Input_V]               = new CursorSetting() { imgName = "Input_V", hotspot               = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Split_Line_H]          = new CursorSetting() { imgName = "Split_Line_H", hotspot          = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Split_Line_V]          = new CursorSetting() { imgName = "Split_Line_V", hotspot          = new Vector2(16, 16) };
                _cursorNames[CursorStyle.Hand]                  = new CursorSetting() { imgName = "Hand", hotspot                  = new Vector2(4, 0) };
            }
        }

        private static bool ParseSystemCursor(CursorStyle cursorEnum, out LPCSTR lpCursorName)
        {
            // The out value defaults to the arrow ID so it is set on the false path too.
            lpCursorName = LPCSTR.IDC_ARROW;
            switch (cursorEnum)
            {
                case CursorStyle.OS_Ibeam:
                    lpCursorName = LPCSTR.IDC_IBEAM;
                    break;
                case CursorStyle.OS_Wait:
                    lpCursorName = LPCSTR.IDC_WAIT;
                    break;
                case CursorStyle.OS_Cross:
                    lpCursorName = LPCSTR.IDC_CROSS;
                    break;
                case CursorStyle.OS_Uparrow:
                    lpCursorName = LPCSTR.IDC_UPARROW;
                    break;
                case CursorStyle.OS_SizeNWSE:
                    lpCursorName = LPCSTR.IDC_SIZENWSE;
                    break;
                case CursorStyle.OS_SzieNESW:
                    lpCursorName = LPCSTR.IDC_SIZENESW;
                    break;
                case CursorStyle.OS_SizeWE:
                    lpCursorName = LPCSTR.IDC_SIZEWE;
                    break;
                case CursorStyle.OS_SizeNS:
                    lpCursorName = LPCSTR.IDC_SIZENS;
                    break;
                case CursorStyle.OS_SizeAll:
                    lpCursorName = LPCSTR.IDC_SIZEALL;
                    break;
                case CursorStyle.OS_No:
                    lpCursorName = LPCSTR.IDC_NO;
                    break;
                case CursorStyle.OS_Hand:
                    lpCursorName = LPCSTR.IDC_HAND;
                    break;
                case CursorStyle.OS_Appstarting:
                    lpCursorName = LPCSTR.IDC_APPSTARTING;
                    break;
                case CursorStyle.OS_Helper:
                    lpCursorName = LPCSTR.IDC_HELP;
                    break;
                // Any non-OS style returns false, sending SetCursor to the bundle textures.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Native library call that fills width and height and returns a pointer to the cursor's
        /// RGBA pixels.
        /// </summary>
        [DllImport("HardCursor", CharSet = CharSet.Auto)]
        public static extern IntPtr GetHardCursor(int cursorID, out int width, out int height);

        [DllImport("HardCursor", CharSet = CharSet.Auto)]
        public static extern void Release();
    }
}
