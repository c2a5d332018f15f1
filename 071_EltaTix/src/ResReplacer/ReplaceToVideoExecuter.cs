/*
 * Drives replacing the selected items with a video the user picks. Execute opens a file picker and
 * copies the chosen file into the resource cache. In the cache callback it either asks whether to
 * keep the original proportions (when the first item is already a video) or goes straight to the
 * default-size path. HandleReplace then feeds each item through the handler's video conversion and
 * records one undo step once every conversion has reported back. The picked file and cache entry
 * are kept in fields because the dialog buttons call back later without arguments.
 */
using GalroRo;
using GarreLor;
using SylaTec;
using System;
using System.Collections.Generic;
using UnityEngine;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 替换为视频
    /// </summary>
    public class ReplaceToVideoExecuter : IReplaceResExecuter
    {
        private string _resFile;
        private string _resPath;
        private string _resName;

        public IReplaceResHandler ReplaceResHandler { get; set; }
        public List<BaseInstance> ItemList { get; set; }
        public IUndoRedoResReplacerHandler UndoRedoHandler { get; set; }

        /// <summary>
        /// 执行操作
        /// </summary>
        public void Execute()
        {
            try
            {
                _resPath = FilePickerUtility.OpenFilePicker(SylaTec.MultiLanguageDef.COMMON_Video_FILE_FILTER,
                    string.Empty,
                    SylaTec.MultiLanguageDef.FilePickerTitle_Open);

                if (!string.IsNullOrEmpty(_resPath) && System.IO.File.Exists(_resPath))
                {
                    _resName = System.IO.Path.GetFileName(_resPath); //视频
                    GarreLor.ResFactory.Instance.SaveLocalResourceToCache(_resPath, (resDic, errorMsg) =>
                    {
                        if (resDic != null)
                        {
                            // Each entry overwrites the fields, so with several entries the last
                            // one enumerated wins. When resDic is null, the picked path stays as
                            // the resource path and _resFile keeps its earlier value.
                            foreach (string key in resDic.Keys)
                            {
                                _resFile = key;
                                _resPath = resDic[_resFile];
                            }
                        }

                        if (ItemList != null && ItemList.Count > 0)
                        {
                            if (ItemList[0] is ItemVideo)
                            {
                                // Yes keeps the original proportions (isDefaultSize false); No and
                                // closing the box both take the default size.
                                var customParam = new DlgAlertBox.CustomParam
                                {
                                    buttonArr = new[] { DlgAlertBox.ButtonType.Left, DlgAlertBox.ButtonType.Right },
                                    buttonTextArr = new[] { SylaTec.MultiLanguageDef.Common_Yes, SylaTec.MultiLanguageDef.Common_No },
                                    buttonClickActionArr = new[] { (Action)OriginReplace, (Action)DefaultReplace },
                                    buttonSpacing = 14f * 2f,

                                    centerText = "选择\"是\"按照原视频比例加入视频,选择\"否\"按照\r\n新加入视频的默认大小插入",
                                    titleText = SylaTec.MultiLanguageDef.COMMON_NOTIFY,
                                    OnCloseButtonClickAction = DefaultReplace
                                };
                                DlgAlertBox.CustomShow(customParam);
                            }
                            else
                            {
                                DefaultReplace();
                            }
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("## Uni Error ## Cls:ReplaceWithVideoExecuter Func:Execute Info:{0}", e);
            }
        }

        private void OriginReplace()
        {
            ConvertVideoParam param = new ConvertVideoParam
            {
                resFile = _resFile,
                resPath = _resPath,
                isDefaultSize = false
            };
            HandleReplace(param);
        }

        private void DefaultReplace()
        {
            ConvertVideoParam param = new ConvertVideoParam
            {
                resFile = _resFile,
                resPath = _resPath,
                isDefaultSize = true
            };

            HandleReplace(param);
        }

        private void HandleReplace(ConvertVideoParam param)
        {
            // Nothing happens unless the handler from the factory can convert to video and an item
            // list was assigned.
            if (ReplaceResHandler is IVideoConverter)
            {
                if (ItemList != null)
                {
                    if (UndoRedoHandler != null)
                    {
                        UndoRedoHandler.SetOldItems(ItemList);
                    }

                    int itemCount = ItemList.Count;
                    List<BaseInstance> outputList = new List<BaseInstance>();
                    for (int i = 0; i < ItemList.Count; i++) {
                        // One handler is shared, so its ItemInstance is reset before each
                        // conversion; completion callbacks may arrive later, after the video
                        // loads.
                        ReplaceResHandler.ItemInstance = ItemList[i];
                        (ReplaceResHandler as IVideoConverter).ConvertToVideo(param, item => {
                            lock (outputList) {
                                outputList.Add(item);
                            }
                            // The undo step is recorded once, when the number of converted items
                            // reaches the list size. With three items that is after the third
                            // callback; if a conversion never calls back, no step is recorded.
                            if (outputList.Count == itemCount) {
                                if (UndoRedoHandler != null)
                                {
                                    UndoRedoHandler.SetNewItems(outputList);
                                    UndoRedoHandler.Record();
                                }
                            }
                        });
                    }
                }
            }
        }
    }
}
