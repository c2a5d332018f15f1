/*
 * Defines the contract for an adapter that opens, loads, saves and edits files built from
 * BaseInstance data, with pages inside a file and items inside a page, as the Add methods'
 * parameters show. Progress and completion are reported through events rather than return values.
 * Each Add call hands the created Unity GameObject and its id back through an
 * InstanceCreateCallBack. StopLoad takes the file path whose load it halts.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace ObleRo
{
    /// <summary>
    /// 实例创建完成的回调
    /// </summary>
    /// <param name="objInstance"></param>
    /// <param name="id"></param>
    public delegate void InstanceCreateCallBack(GameObject objInstance, string id);

    /// <summary>
    /// 文件适配器接口
    /// </summary>
    public interface IFileAdapter
    {
        event EventHandler<FileLoadCompeletedEventArgs> FileLoadCompeleted;

        event EventHandler<PageLoadStartEventArgs> PageLoadStart;

        event EventHandler<PageLoadCompeletedEventArgs> PageLoadCompeleted;

        event EventHandler<ItemLoadCompeletedEventArgs> ItemLoadCompeleted;

        event EventHandler<FileOpenProgeressEventArgs> FileOpenProgressChanged;

        event EventHandler<FileOpenCompeletedEventArgs> FileOpenCompeleted;

        event EventHandler<FileOpenCancelEventArgs> FileOpenCancel;

        event EventHandler<FileSaveCompeletedEventArgs> FileSaveCompeleted;

        event EventHandler<FileSaveProgressEventArgs> FileSaveProgress;

        event EventHandler<StartLoadSceneEventArgs> StartLoadSceneHandler;

        /// <summary>
        /// 释放
        /// </summary>
        void Release();

        /// <summary>
        /// 加载文件
        /// </summary>
        /// <param name="filePath"></param>
        void Load(string filePath);

        /// <summary>
        /// 停止加载文件
        /// </summary>
        /// <param name="filePath"></param>
        void StopLoad(string filePath);

        /// <summary>
        /// 保存文件
        /// </summary>
        void Save(BaseInstance fileInstance, List<BaseInstance> listPageInstances, string sceneId, string filePath, object tag = null);

        /// <summary>
        /// The callback receives the created GameObject together with a string id, so callers can
        /// tell which instance each result belongs to.
        /// </summary>
        void AddFile(BaseInstance fileInstance, InstanceCreateCallBack callBack);

        void DeleteFile(BaseInstance fileInstance);

        void AddPage(BaseInstance fileInstance, BaseInstance pageInstance, InstanceCreateCallBack callBack);

        void DeletePage(BaseInstance pageInstance);

        void AddItem(BaseInstance pageInstance, BaseInstance itemInstance, InstanceCreateCallBack callBack);

        /// <summary>
        /// Unlike DeletePage, removing an item needs its owning page as well as the item.
        /// </summary>
        void DeleteItem(BaseInstance pageInstance, BaseInstance itemInstance);

        void RemoveRes(BaseInstance instance);

        /// <summary>
        /// This overload names a single resource id on the instance; the one above takes only the
        /// instance.
        /// </summary>
        void RemoveRes(BaseInstance instance, string resId);

        void AddRes(BaseInstance instance, string resId);
    }
}
