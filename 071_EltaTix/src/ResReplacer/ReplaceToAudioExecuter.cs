/*
 * Replaces the resources of the selected items with an audio file the user picks. The file is
 * cached through ResFactory. In that asynchronous callback, each item is handed in turn to the
 * replace handler's audio converter. Old items are stored for undo before converting, and the new
 * items and the undo record are written once every item has reported back. Any exception thrown
 * while Execute runs is logged rather than passed on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using GarreLor;

namespace EltaTix.ResReplacer
{
    public class ReplaceToAudioExecuter : IReplaceResExecuter
    {
        public List<BaseInstance> ItemList { get; set; }

        public IReplaceResHandler ReplaceResHandler { get; set; }
        public IUndoRedoResReplacerHandler UndoRedoHandler { get; set; }

        public void Execute()
        {
            try
            {
                string resPath = FilePickerUtility.OpenFilePicker(SylaTec.MultiLanguageDef.COMMON_AUDIO_FILE_FILTER, string.Empty, SylaTec.MultiLanguageDef.FilePickerTitle_Open);
                if (!string.IsNullOrEmpty(resPath) && File.Exists(resPath))
                {
                    // Kept as the title because resPath is replaced by the cached path below.
                    string originResName = Path.GetFileName(resPath);
                    ResFactory.Instance.SaveLocalResourceToCache(resPath, (resDic, errorMsg) =>
                        {
                            string resFile = string.Empty;
                            if (resDic != null)
                            {
                                // Takes the last pair the dictionary yields. With no dictionary,
                                // the file name stays empty and the picked path is used.
                                foreach (string localResFile in resDic.Keys)
                                {
                                    resFile = localResFile;
                                    resPath = resDic[localResFile];
                                }
                            }
                            ConvertAudioParam param = new ConvertAudioParam()
                            { 
                                resFile = resFile,
                                resPath = resPath,
                                title = originResName                     
                            };

                            // Nothing is converted or recorded unless the handler can convert to
                            // audio and there is an item list.
                            if (ReplaceResHandler is IAudioConverter)
                            {
                                if (ItemList != null)
                                {
                                    if (UndoRedoHandler != null)
                                    {
                                        UndoRedoHandler.SetOldItems(ItemList);
                                    }
                                    // An empty list starts no conversions, so the new items are
                                    // never set and no undo step is recorded.
                                    int itemCount = ItemList.Count;
                                    
                                    List<BaseInstance> outputList = new List<BaseInstance>();
                                    for(int i = 0; i < ItemList.Count; ++i)
                                    {
                                        // The handler is given each item just before the convert
                                        // call for that item.
                                        ReplaceResHandler.ItemInstance = ItemList[i];
                                        (ReplaceResHandler as IAudioConverter).ConvertToAudio(param, (item) => {
                                            lock (outputList)
                                            {
                                                outputList.Add(item);
                                            }

                                            // Counts completions rather than their order: with
                                            // three items, the record happens on the third
                                            // callback, whichever item it belongs to.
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
                        }, null);
                }
            }
            catch(Exception ex)
            {
                Debug.LogErrorFormat("## Uni Error ## Cls:ReplaceWithAudioExecuter Func:Execute Info:{0}", ex);
            }
        }
    }
}
