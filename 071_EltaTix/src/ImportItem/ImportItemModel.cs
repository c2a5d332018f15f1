/*
 * Drives the model import dialog from import progress events. StartImport opens the dialog with a
 * model count, Importing moves its progress bar, and Success fills the bar and then, half a second
 * later, closes the dialog. If the imported item's page belongs to the current file, it also
 * snapshots that page and writes the page's model count into every model on it. Fail and Abnormal
 * close the dialog, may show an alert, and schedule the broken item for deletion. Two flags, set
 * from outside, control whether the start dialog and alert appear and which count is shown.
 */
#region Imports

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Autofac;
using System.Collections.Generic;
using System;

using EltaTix;
using SylaTec;
using ND3DPPTCommon;
using PriviZo.Model;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.DataProvider.BaseData;
using UniRx;
#endregion

namespace EltaTix.ImportItem
{
    [RegisterAttribute(Singleton = true)]
    public class ImportItemModel
    {
        /// <summary>
        /// When false, StartImport opens no dialog and a failed load shows no alert; set through
        /// SetModelVisable.
        /// </summary>
        private bool _VisableSure = true;
        /// <summary>
        /// When true, the start dialog shows the saved count instead of the total; set through
        /// SetOpenStatus.
        /// </summary>
        private bool _OpenStatus = false;

        public event UnityAction<string> OnModelSureEvent;
        /// <summary>
        /// Branches on e.ImportType; any import type not tested below is ignored.
        /// </summary>
        public void Instance_OnModelImport(object sender, ModelEventArgs e)
        {
            if (e.ImportType == ImportTypeEnum.StartImport)
            {
                if (_VisableSure == false)
                {
                    return;
                }

                if (_OpenStatus) {
                    // Writes into the event args object itself, so any later reader of the same e
                    // also sees nSaveNum as the total.
                    e.nTotalNum = e.nSaveNum;
                }    

                // The count is formatted into the localized insert message, e.g. a total of 3 is
                // inserted into that text.
                string strNotify = string.Format(SylaTec.MultiLanguageDef.TTP_InsertMulti3DModel, e.nTotalNum);
                DlgImportModel.OpenModel(strNotify, On3DImportModelCancle);
            }
            else if (e.ImportType == ImportTypeEnum.Importing)
            {
                DlgImportModel.UpdateProgress(e.Progress);
            }
            else if (e.ImportType == ImportTypeEnum.Success)
            {
                // The bar is forced to full before the delayed close, so the dialog never closes
                // on a partial value.
                DlgImportModel.UpdateProgress(1);
                //解决模型加载过快     
                Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe((l)=> {
                    // Runs inside the timer callback 0.5 s after Success, still using the captured
                    // e.
                    DlgImportModel.ClearModel();
                    var item = e.Item as BaseInstance;
                    // Items that are not BaseInstance skip the page work, but the dialog has
                    // already been cleared.
                    if (null != item)
                    {
                        var page = GalroRo.FileManager.Instance.GetPage(item);
                        if(null != page)
                        {
                            //如果当前该模型属于不属于这个页面，则不处理，比如之前在编辑器A页面点击加载模型，点击确认按钮后，立马切换到了B页面（模型加载没有完成）
                            //由于切换过程中触发了onPointerDown事件，这时候事件会产到给B页面的物体，在往下传递。这是错误的
                            var curFile = GalroRo.FileManager.Instance.CurrentFile;
                            // ContainPage is checked against the currently open file, so a page
                            // from any other file gets neither a snapshot nor a recount.
                            if (GalroRo.FileManager.Instance.ContainPage(curFile, page))
                            {                
                                 SnapshotHelper.SnapshotPage(page);
                                //当前页面的所有模型，、重新赋值新的数量
                                UpdateModelItem(curFile,page);
                            }  
                        }                     
                    }
                    
                });
            }
            else if (e.ImportType == ImportTypeEnum.Fail)
            {
                // Fail and Abnormal are handled identically.
                DlgImportModel.ClearModel();
                LoadModelError(e.Item);
            }
            else if (e.ImportType == ImportTypeEnum.Abnormal)
            {
                DlgImportModel.ClearModel();
                LoadModelError(e.Item);
            }
        }


        /// <summary>
        /// The alert needs both _VisableSure and a modelProgres of YES. The removal is scheduled
        /// for any object; RemoveErrorItem ignores anything that is not an ItemModel.
        /// </summary>
        private void LoadModelError(object obj)
        {
            ItemModel itemModel = obj as ItemModel;

            if (null != itemModel)
            {
                if(_VisableSure && itemModel.ItemModelData.modelProgres == ItemDataModel.ModelProgres.YES)
                {
                    DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, MultiLanguageDef.COMMON_NOTIFY, MultiLanguageDef.Load_Res_Error, null, null, null);
                }
            }
            Task.CreateTask(RemoveErrorItem(obj), true);
        }

        /// <summary>
        /// 删除一个错误的item
        /// </summary>
        System.Collections.IEnumerator RemoveErrorItem(object obj)
        {
            // Yields once before touching the item, so the removal runs on a later step than the
            // failure event that scheduled it.
            yield return null;
            ItemModel itemModel = obj as ItemModel;

            if (null != itemModel)
            {
                // The item is located through its file and then its page; if either lookup returns
                // null, nothing is removed.
                FileInstance file = GalroRo.FileManager.Instance.GetFileByItem(itemModel);
                if (null != file)
                {
                    PageInstance page = file.GetPageByItem(itemModel);
                    if (null != page)
                    {
                        // ArtificialOperationItem is told about the deletion before FileManager
                        // removes the item, while the file and page still contain it.
                        DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItem(file, page, itemModel);
                        GalroRo.FileManager.Instance.RemoveItem(file, page, itemModel);
                    }
                }
            }
        }

        /// <summary>
        /// The dialog's cancel callback only logs; it does not stop the import.
        /// </summary>
        private void On3DImportModelCancle()
        {
            Debug.Log("On3DImportModelCancle");
        }

        /// <summary>
        /// 设置模型确定按钮显示隐藏
        /// </summary>
        public void SetModelVisable(bool sure)
        {
            _VisableSure = sure;
        }

        public void SetOpenStatus(bool bOpen)
        {
            _OpenStatus = bOpen;
        }

        /// <summary>
        /// Collects the ItemModel entries of the page and writes their count into each one's
        /// nSaveNum. Example: with 3 models and 2 other items, each model gets nSaveNum = 3. A
        /// model whose ItemModelData is null still counts toward the total but is not updated.
        /// </summary>
        private void UpdateModelItem(FileInstance file, PageInstance page) 
        {
            List<ItemModel> ListModel = new List<ItemModel>();
            List<BaseInstance> listItem = GalroRo.FileManager.Instance.GetItems(file, page);
            foreach (var item in listItem) {
                if (item is ItemModel)
                {
                    ListModel.Add(item as ItemModel);
                }
            }

            int nModelCount = ListModel.Count;
            foreach (var modelItem in ListModel)
            {
                ItemDataModel modelData = modelItem.ItemModelData;
                if (modelData != null) {
                    modelData.nSaveNum = nModelCount;
                }
            }
        }
    }
}
