/*
 * Lazily created singleton that maps string IDs to UniGif instances. UniGifPlayer adds each gif
 * under its ID and looks it up from frame callbacks and task lists. RemoveGif drops an entry and
 * runs a callback once the map is empty, which the player uses to reset itself. Release calls
 * Release on every registered gif and then empties the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ND3DPPTCommon;
using UnityEngine.UI;

/**
 * gif 管理类，管理gif控件
 * */
namespace GifPlugin.FreeImage
{
    public class UniGifManager
    {
        private Dictionary<string, UniGif> _gifDic = new Dictionary<string, UniGif>();

        private static UniGifManager _instance;

        public static UniGifManager Instance {
            get {
                if (_instance == null)
                {
                    _instance = new UniGifManager();
                }
                return _instance;
            }
        }

        /**
         * 添加gif
         * @params: id: ID 控件对象
         * gif: 组件ID
         * */
        public void AddGif(string id, UniGif gif)
        {
            if (_gifDic != null)
            {
                // Dictionary.Add throws ArgumentException on a duplicate id. UniGifComponent
                // avoids this by using a new GUID for each gif.
                _gifDic.Add(id, gif);
            }
        }

        /**
         * 获取gif控件数量
         * @params: none 无参数
         * */
        public int GetGifNum()
        {
            int num = 0;
            if (_gifDic != null)
            {
                num = _gifDic.Count;
            }
            return num;
        }

        /**
         * 查找id对应的gif控件
         * @params: id: gif控件对象id
         * */
        public UniGif GetGif(string id)
        {
            UniGif _gif = null;
            // An unknown id gives null; callers check for null before using the result.
            if (_gifDic != null && _gifDic.ContainsKey(id))
            {
                _gif = _gifDic[id];
            }
            return _gif;
        }

        /**
         * 移除id对应的gif控件
         * @params: id gif控件对象id
         * action gif管理中得控件全部删除之后的回调
         * */
        public void RemoveGif(string id, Action callback)
        {
            if (_gifDic == null)
            {
                return;
            }
            if (_gifDic.ContainsKey(id))
            {
                _gifDic.Remove(id);
            }
            // The callback fires whenever the map is empty after the call, even if the id was
            // never present. For example, removing any id from an empty registry still runs it.
            if (_gifDic.Count == 0)
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /**
         * 清除gif控件
         * */
        public void Release()
        {
            if (_gifDic != null)
            {
                // Only the values' Release is called while the keys are enumerated; the dictionary
                // itself changes only at Clear, after the loop.
                foreach(var str in _gifDic.Keys)
                {
                    _gifDic[str].Release();
                }
                _gifDic.Clear();
            }
        }
    }
}
