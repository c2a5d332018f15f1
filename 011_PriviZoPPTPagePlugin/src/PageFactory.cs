/*
 * Builds a page element from a JSON build parameter. It deserializes the parameter into PageData
 * and sets each action's soundPath from its soundId through ResFactory. It then creates a
 * PageInstance under the parent and hands it to the callback once creation completes.
 */
using System;
using Autofac;
using PriviZo.PPTPage;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using PriviZo.DataProvider.DataConvert;
using GarreLor;
using PriviZo.ActionComponent;

namespace PriviZo.PPTPagePlugin
{
    [Register(Singleton = true, As = typeof(IElementFactory), Key = "PPTPage")]
    public class PageFactory : IElementFactory
    {
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            if (string.IsNullOrEmpty(buildParam))
            {
                throw new ArgumentNullException("buildParam");
            }

            var data = DataConvertUtility.ConvertJsonStringToInstance<PageData>(buildParam);

            // Null entries in the list are skipped, and actions without a soundId keep their
            // soundPath unchanged.
            if(data.ActionDatas != null)
            {
                for(int i = 0; i < data.ActionDatas.Count; i++)
                {
                    ActionData action = data.ActionDatas[i];
                    if(action != null && !string.IsNullOrEmpty(action.soundId))
                    {
                        string soundPath = ResFactory.Instance.GetFilePathByResourceId(action.soundId, string.Empty, string.Empty, string.Empty);
                        action.soundPath = soundPath;
                    }
                }
            }

            var instance = new PageInstance(data);

            // The callback gets the instance only when PageInstance.Create signals completion, and
            // a null callback is allowed.
            instance.Create(parent, ()=>{
                if(callback != null)
                {
                    callback(instance);
                }
            });
        }
    }
}
