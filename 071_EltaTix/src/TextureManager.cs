/*
 * Keeps a process-wide pool of preallocated Texture2D objects grouped by an int key. Init fills
 * the pool, and GetTexture hands back an existing texture by key and position instead of creating
 * one, so loaders overwrite pooled textures in place.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

namespace EltaTix
{
    public class TextureManager
    {
        private static TextureManager _instance = null;

        public static TextureManager Instance
        {
            get
            {
                // The outer test avoids the lock once the instance exists; the inner test stops
                // two threads that both saw null from creating two instances.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new TextureManager();
                        }
                    }
                }

                return _instance;
            }
        }
        private Dictionary<int, List<Texture2D>> _tex2DDic = new Dictionary<int, List<Texture2D>>();
        private TextureManager()
        {

        }
        public Dictionary<int, List<Texture2D>> Tex2DDic
        {
            get { return _tex2DDic; }
        }

        private static object locker = new object();

        /// <summary>
        /// Puts num textures under key 3 and cacheNum under key 1, and a second call appends rather
        /// than replaces. For example, Init(30, 30, 1, 1, Alpha8) leaves 30 1x1 textures in each
        /// group. DefaultValue does not make texFormat optional, so callers still pass it.
        /// </summary>
        public void Init(int num, int cacheNum, int width, int height,[DefaultValue(TextureFormat.ARGB4444)] TextureFormat texFormat,bool bmipmap = false)
        {
            for (int i = 0; i < num; i++)
            {
                Texture2D tex = new Texture2D(width, height, texFormat, bmipmap);
                if (_tex2DDic.ContainsKey(3))
                    _tex2DDic[3].Add(tex);
                else
                {
                    List<Texture2D> texList = new List<Texture2D>();
                    texList.Add(tex);
                    _tex2DDic.Add(3, texList);
                }
            }

            for (int i = 0; i < cacheNum; i++)
            {

                Texture2D tex = new Texture2D(width, height, texFormat, bmipmap);
                if (_tex2DDic.ContainsKey(1))
                    _tex2DDic[1].Add(tex);
                else
                {
                    List<Texture2D> texList = new List<Texture2D>();
                    texList.Add(tex);
                    _tex2DDic.Add(1, texList);
                }
            }
        }

        /// <summary>
        /// Returns null when the key has no group or index is past its end, e.g. index 30 in a
        /// 30-texture group.
        /// </summary>
        public Texture2D GetTexture(int index, int priority)
        {
            Texture2D tex = null;

            if (_tex2DDic.ContainsKey(priority) && index < _tex2DDic[priority].Count)
                tex = _tex2DDic[priority][index];

            return tex;
        }
    }
}
