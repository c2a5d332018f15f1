/*
 * Lists the resource keys a page depends on: the panorama key, the image scene path and each
 * action's sound id, skipping empty values. Only PageData is accepted. Null input throws
 * ArgumentNullException, and any other BaseData type throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using CalsaVoCommon;
using Autofac;

namespace PriviZo.PPTPagePlugin
{
    [Register(Singleton = true, As = typeof(IResourceElement), Key = "PPTPage")]
    public class PageResourceElement : IResourceElement
    {
        public List<string> GetElementRes(BaseData itemData)
        {
            if(itemData == null)
            {
                throw new ArgumentNullException("itemData");
            }

            if(itemData is PageData)
            {
                PageData pageData = itemData as PageData;
                // Order is panorama, then image scene, then sounds in action order. Duplicates are
                // kept, so two actions sharing soundId "a" add "a" twice.
                List<string> res = new List<string>();
                if(!string.IsNullOrEmpty(pageData.panoramaKey))
                {
                    res.Add(pageData.panoramaKey);
                }
                if(!string.IsNullOrEmpty(pageData.imageScenePath))
                {
                    res.Add(pageData.imageScenePath);
                }
                if(pageData.ActionDatas != null)
                {
                    for(int i = 0; i < pageData.ActionDatas.Count; i++)
                    {
                        var item = pageData.ActionDatas[i];
                        // Raw sound ids are collected here, not the file paths that PageFactory
                        // resolves from them.
                        if(item != null && !string.IsNullOrEmpty(item.soundId))
                        {
                            res.Add(item.soundId);
                        }
                    }
                }

                return res;
            }
            else
            {
                throw new ArgumentException("itemData");
            }
        }
    }
}
