/*
 * Inserts web-page items into the open presentation file. A plain URL becomes an ItemDataCefWeb,
 * sized by the configurable width and height, and is placed on the current page. An exercise URL
 * is first cached locally through ResFactory, with a ResSpot recording the file and page it was
 * requested for, and each cached resource is then inserted onto that recorded page. Both paths end
 * in the Insert overload taking item data, which adds the element, positions and scales it, and
 * records the addition with ArtificialOperationItem.
 */
using System;
using Autofac;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using EvvoTix;
using SylaTec;
using System.Collections.Generic;
using GarreLor;
using UnityEngine;
using System.IO;
using EltaTix.ResourcesCenterData;

namespace EltaTix
{
    [RegisterAttribute(Singleton = true)]
    internal sealed class InsertItemCef : IInsertItem
    {
        /// <summary>
        /// Size given to each new web item; it persists on this instance for later inserts until
        /// SetCefWidth or SetCefHeight changes it.
        /// </summary>
        private int _cefWidth = 1000; // CEF窗口初始化宽度
        private int _cefHeight = 700; // CEF窗口初始化高度
        public void SetCefWidth(int width)
        {
            _cefWidth = width;
        }

        public void SetCefHeight(int height)
        {
            _cefHeight = height;
        }
 
        public bool IsValid(string resPath)
        {
            return true;
        }

        public void Insert(string url, Action<int, BaseInstance> callback = null)//插入网页
        {
            ItemDataCefWeb itemDataCefWeb = new ItemDataCefWeb();
            itemDataCefWeb.Width = _cefWidth;
            itemDataCefWeb.Height = _cefHeight;
            itemDataCefWeb.urlPath = url;
            Insert(itemDataCefWeb, null, null);
        }

        public void InsertQuestion(string url, Action<int, BaseInstance> callback = null)
        {
            // Does nothing when no file is open.
            if (FileManager.Instance.CurrentFile != null)//当前有打开的文件
            {
                // The guid names a ResSpot that pins the file and page current at request time.
                // The asynchronous cache callback therefore inserts onto that page even if another
                // page is current by then.
                var resspotGuid = Guid.NewGuid().ToString();
                string _url = url;
                Debug.Log("习题下载路径：" + _url);
                
                ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string> { _url }, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                ResFactory.Instance.SaveLocalResourceToCache(_url, (Dictionary<string, string> dicRes, string errMsg) =>
                {
                    // The spot is read and then cleared so it is used once. If it no longer
                    // exists, none of the cached results are inserted.
                    var resspot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                    ResFactorySync.Instance.ClearResSpot(resspotGuid);
                    if (resspot != null)
                    {
                        foreach (var item in dicRes.Keys)  //继续插入
                        {
                            var val = dicRes[item];
                            // Each entry maps a resource key to its cached path. Entries with an
                            // empty path are skipped, and each remaining one becomes a separate
                            // web item whose url comes from GetExerisesPath.
                            if (!string.IsNullOrEmpty(val))
                            {
                                var path = ResourcesCenterDataMgr.Instance.GetExerisesPath(val);
                                Debug.Log("习题缓存路径：" + val);
                                ItemDataCefWeb itemData = new ItemDataCefWeb();
                                itemData.Width = _cefWidth;
                                itemData.Height = _cefHeight;
                                itemData.AbsolutePath = val;
                                itemData.ResFile = item;
                                itemData.urlPath = path;
                                 
                                Insert(itemData, resspot, null);
                            }
                        }
                    }
                }, null);
            }
        }

       

        public void Insert(ItemDataCefWeb itemDataCefWeb, ResSpot resSpot = null, Action<int, BaseInstance> callback = null) //插入cef代码
        {
            ItemCefWeb element = new ItemCefWeb(itemDataCefWeb);
            // With a ResSpot, the element goes onto the recorded file and page. Without one, it
            // goes onto the current page of the current file, so a file has to be open.
            if (resSpot != null)
            {
                FileManager.Instance.AddItem(resSpot.File, resSpot.Page, element);
                ItemHelper.AdaptionPosition(element, resSpot.Page.ListItems);
            }
            else
            {

                FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, element);
                ItemHelper.AdaptionPosition(element, FileManager.Instance.CurrentFile.CurrentPage.ListItems);
            } 

            element.Root.transform.localPosition = Vector3.zero;
            // Below a 1920-pixel screen width the element is shrunk proportionally; for example,
            // at 1280 wide the scale is 1280/1920 ≈ 0.667. At 1920 or wider it keeps its scale.
            if (Screen.width < 1920)  //低分辨率下原始化原件大小
            {
                element.Root.transform.localScale = Vector3.one * Screen.width / 1920f;
            }
            // Records the addition against the same file and page the element was added to.
            if (resSpot != null)
            {
                Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>()
                .OnAddItem(resSpot.File, resSpot.Page, element);
            }
            else
            {
                Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>()
                .OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, element);
            }
        }
    }
}
