/*
 * Replaces the selected items' resources with an image file the user picks. Execute reads the
 * picked image's pixel size; if the file cannot be read as an image, it shows an alert and stops.
 * Otherwise it caches the file through ResFactory, and the fields carry the cached name, path and
 * size from that asynchronous callback into the dialog buttons and into HandleReplace. When the
 * first item is an image item, the user may be asked whether to keep the picture's proportions or
 * use the default size. HandleReplace then converts every item and records undo as the conversions
 * finish.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using GarreLor;
using Debug = UnityEngine.Debug;

namespace EltaTix.ResReplacer
{
    public class ReplaceToImageExecuter : IReplaceResExecuter
    {
        /// <summary>
        /// Name and path of the cached copy; _resPath holds the picked path until the cache
        /// callback replaces it.
        /// </summary>
        private string _resFile;
        private string _resPath;
        /// <summary>
        /// Pixel size of the picked image, read in Execute and compared in GetOpenTipPermit.
        /// </summary>
        private float _resWidth;
        private float _resHeight;
        public IReplaceResHandler ReplaceResHandler { get; set; }
        public List<BaseInstance> ItemList { get; set; }

        public IUndoRedoResReplacerHandler UndoRedoHandler { get; set; }

        public void Execute()
        {
            try
            {
                _resPath = FilePickerUtility.OpenFilePicker(SylaTec.MultiLanguageDef.COMMON_IMAGE_FILE_FILTER, string.Empty, SylaTec.MultiLanguageDef.FilePickerTitle_Open);
                if (!string.IsNullOrEmpty(_resPath) && File.Exists(_resPath))
                {
                   
                    try
                    {
                        // The file is loaded only to read its size, and the using block disposes
                        // of it at once.
                        using (var image = Image.FromFile(_resPath))
                        {
                            _resWidth = image.Width;
                            _resHeight = image.Height;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("图片异常:"+e.Message);
                        // Both the confirm button and the close button only close the alert;
                        // nothing is replaced.
                        var tipAction = new Action(() =>
                        {
                            UIManager.Instance.Close<DlgAlertBox>();
                        });
                        DlgAlertBox.CustomShow(new DlgAlertBox.CustomParam
                        {
                            buttonArr = new[] {DlgAlertBox.ButtonType.Center},
                            buttonTextArr = new[]
                                {SylaTec.MultiLanguageDef.Common_Confirm},
                            buttonClickActionArr = new[]
                                {tipAction},
                            buttonSpacing = 0,
                            centerText = "图片异常，无法替换",
                            OnCloseButtonClickAction = tipAction,
                            titleText = SylaTec.MultiLanguageDef.COMMON_NOTIFY
                        });
                        return;
                    }
                    
                    ResFactory.Instance.SaveLocalResourceToCache(_resPath, (resDic, errorMsg) =>
                    {
                        

                        if (resDic != null)
                        {
                            foreach (string localResFile in resDic.Keys)
                            {
                                _resFile = localResFile;
                                _resPath = resDic[localResFile];
                            }
                        }

                        // An empty or missing list does nothing: no dialog and no replacement.
                        if (ItemList != null)
                        {
                            if (ItemList.Count > 0)
                            {
                                // Only the first item decides the path. If it is an image item,
                                // the proportion question may be asked; otherwise the default size
                                // is used for all items.
                                if (ItemList[0] is _3DPPT_IMAGE.ItemImageComp)
                                {
                                    // Yes keeps the picture's proportions and No uses the default
                                    // size, as the dialog text says, and closing the dialog also
                                    // takes the default size. When no size differs, the question
                                    // is skipped and the proportions are kept.
                                    if (GetOpenTipPermit())
                                    {
                                        DlgAlertBox.CustomShow(new DlgAlertBox.CustomParam
                                        {
                                            buttonArr = new[]
                                                {DlgAlertBox.ButtonType.Left, DlgAlertBox.ButtonType.Right},
                                            buttonTextArr = new[]
                                                {SylaTec.MultiLanguageDef.Common_Yes, SylaTec.MultiLanguageDef.Common_No},
                                            buttonClickActionArr = new Action[] {OriginReplace, DefaultReplace},
                                            buttonSpacing = 28,
                                            centerText = "选择\"是\"按照原图比例加入图片,选择\"否\"按照\r\n新加入图片的默认大小插入",
                                            titleText = SylaTec.MultiLanguageDef.COMMON_NOTIFY,
                                            OnCloseButtonClickAction = DefaultReplace
                                        });
                                    }
                                    else
                                    {
                                        OriginReplace();
                                    }
                                }
                                else
                                {
                                    DefaultReplace();
                                }
                                
                            }
                        };
                    }, null);
                }
            }
            catch(Exception ex)
            {
                Debug.LogErrorFormat("## Uni Error ## Cls:ReplaceWithImageExecuter Func:Execute Info:{0}", ex);
            }
        }

        /// <summary>
        /// Returns true when any image item's current size differs from the size that
        /// ItemHelper.GetAdaptionSize gives the picked picture at that item's position with the 0.6
        /// argument. It runs inside the cache callback, so the File.Exists check sees the cached
        /// path.
        /// </summary>
        private bool GetOpenTipPermit()
        {
            var permit = false;
            if (!string.IsNullOrEmpty(_resPath) && File.Exists(_resPath))
            {
                if (ItemList != null)
                {
                    for (int i = 0; i < ItemList.Count; i++)
                    {
                        var instance = ItemList[i];
                        if (instance is _3DPPT_IMAGE.ItemImageComp item)
                        {
                            var itemWidth = instance.Data.Width;
                            var itemHeight = instance.Data.Height;
                            var adaptavleSize = ItemHelper.GetAdaptionSize(new Vector2(_resWidth, _resHeight), instance.Root.transform.position, null, 0.6f);
                            // The comparison is exact, so an adapted size of 0.6 by 0.45 against
                            // an item of 0.6 by 0.6 differs in height and the question is asked.
                            if (itemWidth != adaptavleSize.x || itemHeight != adaptavleSize.y)
                            {
                                permit = true;
                            }
                        }
                    }
                }
            }

            return permit;
        }

        /// <summary>
        /// Chosen by Yes, or when no size differs; builds the parameters with isDefaultSize false.
        /// </summary>
        private void OriginReplace()
        {
            ConvertImageParam param = new ConvertImageParam()
            {
                resFile = _resFile,
                resPath = _resPath,
                isDefaultSize = false
            };
            HandleReplace(param);
        }
        
        /// <summary>
        /// Chosen by No, by closing the dialog, or when the first item is not an image item.
        /// </summary>
        private void DefaultReplace()
        {
            ConvertImageParam param = new ConvertImageParam()
            {
                resFile = _resFile,
                resPath = _resPath,
                isDefaultSize = true
            };
            HandleReplace(param);
        }

        private void HandleReplace(ConvertImageParam param)
        {
            // Follows the same sequence as the audio replacer. Nothing happens unless the handler
            // converts images and a list exists, and old items are stored before any conversion.
            if (ReplaceResHandler is IImageConverter)
            {
                if (ItemList != null)
                {
                    if (UndoRedoHandler != null)
                    {
                        UndoRedoHandler.SetOldItems(ItemList);
                    }
                    int itemCount = ItemList.Count;
                                    
                    List<BaseInstance> outputList = new List<BaseInstance>();
                    for(int i = 0; i < ItemList.Count; i++)
                    {
                        // Each item is placed on the handler just before its own conversion call.
                        ReplaceResHandler.ItemInstance = ItemList[i];
                        (ReplaceResHandler as IImageConverter).ConvertToImage(param, (item) => {
                            lock (outputList)
                            {
                                outputList.Add(item);
                            }

                            // Completions are counted, not ordered: with four items, the undo step
                            // is recorded on the fourth callback, whichever finishes last.
                            if (outputList.Count == itemCount)
                            {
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
