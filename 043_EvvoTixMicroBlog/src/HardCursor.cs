/*
 * Shows cursor images fetched from the native "HardCursor" library as the Unity cursor, and maps
 * some cursor IDs to Win32 cursor IDs. One lazily created singleton component holds the current
 * texture, its size and its ID. SetCursor and SetCursorOffset both go through _SetCursor.
 * _SetCursor asks the native side for pixels only when the ID changes, and it reapplies the cached
 * texture on every call. OnDestroy frees native memory and sets a static flag, after which
 * Instance returns null while the application is playing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace EvvoTix.MicroBlog
{
    class HardCursor : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton, set by the Instance getter either to a component found in the scene or
        /// to a newly created one.
        /// </summary>
        private static HardCursor _instance;

        /// <summary>
        /// Guards the find-or-create step in Instance, so concurrent first accesses share one
        /// result.
        /// </summary>
        private static object _lock = new object();

        private Texture2D cursorTexture = null;
        /// <summary>
        /// Starts at 0, so a first SetCursor(0) skips the native fetch and, with no texture yet,
        /// leaves the cursor unchanged.
        /// </summary>
        private int currentCursorID = 0;
        /// <summary>
        /// Width and height are written through GetHardCursor's out parameters; the width also sets
        /// the middle hotspot offset.
        /// </summary>
        private int currentCursorWidth = 0;
        private int currentCursorHeight = 0;
        /// <summary>
        /// Filled only when Instance creates the component itself; a component found in the scene
        /// keeps this empty, so ConvertCursorID then returns 32512 for every ID.
        /// </summary>
        private Dictionary<int, int> dictCursorsMap = new Dictionary<int, int>();
        /// <summary>
        /// Set true in OnDestroy; Instance checks it only while Application.isPlaying.
        /// </summary>
        public static bool applicationIsQuitting = false;

        #region libHardCursor DLL
        /// <summary>
        /// 获取硬光标图像数据并返回指针，读完这一帧后要调用release释放内存
        /// </summary>
        [DllImport("HardCursor", EntryPoint = "GetHardCursor", CharSet = CharSet.Auto)]
        private static extern IntPtr GetHardCursor(int cursorID, out int width, out int height);

        /// <summary>
        /// 释放GetHardCursor返回的内存指针
        /// </summary>
        [DllImport("HardCursor", EntryPoint = "Release", CharSet = CharSet.Auto)]
        private static extern void Release();
        #endregion

        #region public functions
        public static void SetCursor(int cursorID)
        {
            Instance._SetCursor(cursorID);
        }

        public static void SetCursorOffset(int cursorID)
        {
            // Passing true puts the hotspot at the horizontal middle of the top edge, e.g. a
            // 32-pixel-wide cursor gets offset (16, 0).
            Instance._SetCursor(cursorID, true);
        }

        /// <summary>
        /// win32 cusor ID字典
        /// </summary>
        public static int ConvertCursorID(int cursorID)
        {
            // Fallback for IDs with no entry in the map, e.g. 0x9 maps to 32642 while 0x3 returns
            // 32512.
            int ret = 32512;
            if (Instance.dictCursorsMap.ContainsKey(cursorID))
            {
                ret = Instance.dictCursorsMap[cursorID];
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// 根据计算出的光标ID，判断是否需要更换光标
        /// </summary>
        /// <param name="cursorID"></param>
        /// <param name="offsetMiddle"></param>
        private void _SetCursor(int cursorID, bool offsetMiddle = false)
        {
            // 切换光标
            if (currentCursorID != cursorID)
            {
                // The ID is recorded before the fetch result is checked, so if the fetch fails,
                // asking again for the same ID does not retry and the previous texture stays in
                // use.
                currentCursorID = cursorID;

                IntPtr ptr = GetHardCursor(cursorID, out currentCursorWidth, out currentCursorHeight);

                // A null pointer or a zero size means no image, and any existing texture is kept.
                if (ptr != IntPtr.Zero && currentCursorWidth > 0 && currentCursorHeight > 0)
                {
                    // 更新光标图像
                    if (cursorTexture != null)
                    {
                        // The old texture is destroyed before a new one is allocated, so switching
                        // cursors does not pile up Texture2D objects.
                        UnityEngine.Object.DestroyImmediate(cursorTexture);
                        cursorTexture = null;
                    }

                    cursorTexture = new Texture2D(currentCursorWidth, currentCursorHeight, TextureFormat.RGBA32, false, false);
                    // RGBA32 takes 4 bytes per pixel, so a 32x32 cursor copies 32*32*4 = 4096
                    // bytes; the native buffer must hold at least that many.
                    cursorTexture.LoadRawTextureData(ptr, currentCursorWidth * currentCursorHeight * 4);

                    // The texture stays uncompressed and keeps its CPU-side copy, because the
                    // cursor needs readable RGBA32 pixels.
                    cursorTexture.Apply(false, false);
                }
            }

            // Runs even when the ID is unchanged, so calling SetCursor and then SetCursorOffset
            // with one ID only moves the hotspot.
            if (cursorTexture != null)
            {
                Vector2 OFFSET = offsetMiddle ? new Vector2(currentCursorWidth * 0.5f, 0) : Vector2.zero;

                UnityEngine.Cursor.SetCursor(cursorTexture, OFFSET, CursorMode.Auto);
            }
        }

        /// <summary>
        /// Uses Add, so a second call would throw on duplicate keys; several source IDs share one
        /// target, such as 0x9 and 0xB both mapping to 32642.
        /// </summary>
        private void InitCursorsMap()
        {
            dictCursorsMap.Add(0x0, 32512);
            dictCursorsMap.Add(0x4, 32514);
            dictCursorsMap.Add(0x1, 32515);
            dictCursorsMap.Add(0x9, 32642);
            dictCursorsMap.Add(0xB, 32642);
            dictCursorsMap.Add(0x8, 32643);
            dictCursorsMap.Add(0xC, 32643);
            dictCursorsMap.Add(0xF, 32644);
            dictCursorsMap.Add(0xE, 32645);
            dictCursorsMap.Add(0x10, 32646);
            dictCursorsMap.Add(0x11, 32646);
            dictCursorsMap.Add(0x26, 32648);
            dictCursorsMap.Add(0x25, 32648);
            dictCursorsMap.Add(0x2, 32649);
            dictCursorsMap.Add(0x5, 32651);
        }

        public static HardCursor Instance
        {
            get
            {
                // The quitting check applies only in play mode, so editor access can still find or
                // create an instance.
                if (Application.isPlaying)
                {
                    if (applicationIsQuitting)
                    {
                        Debug.LogWarning("[Singleton] Instance '" + typeof(HardCursor) + "' already destroyed on application quit." +
                            " Won't create again - returning null.");
                        return null;
                    }
                }
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (HardCursor)FindObjectOfType(typeof(HardCursor));

                        // When duplicates exist, the error is logged and the first found component
                        // is kept as the singleton.
                        if (FindObjectsOfType(typeof(HardCursor)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong " +
                                " - there should never be more than 1 singleton!" +
                                " Reopening the scene might fix it.");
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            // A new host object gets the component and its ID map, and is named
                            // after the type.
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<HardCursor>();
                            _instance.InitCursorsMap();
                            singleton.name = "(singleton) " + typeof(HardCursor).ToString();

                            // DontDestroyOnLoad is called only while playing, so the object
                            // survives scene loads at run time.
                            if (Application.isPlaying)
                                DontDestroyOnLoad(singleton);

                            Debug.Log("[Singleton] An instance of " + typeof(HardCursor) +
                                " is needed in the scene, so '" + singleton +
                                "' was created with DontDestroyOnLoad.");
                        }
                        else
                        {
                            Debug.Log("[Singleton] Using instance already created: " +
                                _instance.gameObject.name);
                        }
                    }

                    return _instance;
                }
            }
        }

        public void OnDestroy()
        {
            // Native memory is freed first; the flag then stops Instance from recreating the
            // component during shutdown.
            Release();
            applicationIsQuitting = true;
        }
    }
}
