/*
 * Undo record for setting one sound choice, a sound type plus a sound id and path, on a group of
 * actions. The constructor snapshots each action's current triple as the original and pairs it
 * with the single new triple, both keyed by the action object. Redo and undo hand the whole
 * dictionary to FileManager.SetActionSoundType, which applies it to the stored file and page.
 */
using System;
using PriviZo.ActionComponent;
using PriviZo.UndoRedo;
using System.Collections.Generic;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    //动作声音类型设置的undo/redo
    internal class UndoRedoActionSoundTypeModify : UndoRedoOperation
    {
        private PriviZo.PPTFile.FileInstance file = null;
        private PriviZo.PPTPage.PageInstance page = null;

        /// <summary>
        /// Value layout: Key is the sound type, Value.Key is the sound id and Value.Value is the
        /// sound path.
        /// </summary>
        private Dictionary<ActionData, KeyValuePair<ActionSoundType,KeyValuePair<string,string>>> dicOriginalActionSoundTypes = null;
        private Dictionary<ActionData, KeyValuePair<ActionSoundType,KeyValuePair<string,string>>> dicSetActionSoundTypes = null;

        //创建
        public UndoRedoActionSoundTypeModify(PriviZo.PPTFile.FileInstance file,PriviZo.PPTPage.PageInstance page, List<ActionData> listActions,ActionSoundType soundType,string soundId="",string soundPath="")
        {
            this.file = file;
            this.page = page;
            if (listActions != null && listActions.Count > 0)
            {
                dicOriginalActionSoundTypes = new Dictionary<ActionData, KeyValuePair<ActionSoundType,KeyValuePair<string,string>>>();
                dicSetActionSoundTypes = new Dictionary<ActionData, KeyValuePair<ActionSoundType,KeyValuePair<string,string>>>();

                for (int i = 0; i < listActions.Count; i++)
                {
                    ActionData item = listActions[i];
                    if (item != null)
                    {
                        KeyValuePair<string, string> originValue = new KeyValuePair<string, string>(item.soundId,item.soundPath);
                        KeyValuePair<ActionSoundType, KeyValuePair<string, string>> keys = new KeyValuePair<ActionSoundType, KeyValuePair<string, string>>(item.soundType, originValue);
                        dicOriginalActionSoundTypes[item] = keys;

                        // Every action gets the same target triple; with the default arguments the
                        // id and path are empty strings.
                        KeyValuePair<string, string> afterValue = new KeyValuePair<string, string>(soundId, soundPath);
                        KeyValuePair<ActionSoundType, KeyValuePair<string, string>> keysAfter = new KeyValuePair<ActionSoundType, KeyValuePair<string, string>>(soundType, afterValue);
                        dicSetActionSoundTypes[item] = keysAfter;
                    }
                }
            }
        }

        public override void Redo()
        {
            // Returns early when construction found no non-null actions.
            if (file == null || page == null || dicSetActionSoundTypes == null || dicSetActionSoundTypes.Count <= 0)
                return;

            try
            {
                FileManager.Instance.SetActionSoundType(file, page, dicSetActionSoundTypes);
            }
            catch (System.Exception e)
            {
                //游戏运行时，点击回退按钮，FileManager.Instance为空，抛NullReferenceException
                //当游戏运行时，应该算失效操作，无需做任何处理
                LogHelper.LogError(e);
            }
        }

        public override void Undo()
        {
            if (file == null || page == null || dicOriginalActionSoundTypes == null || dicOriginalActionSoundTypes.Count <= 0)
                return;

            try
            {
                FileManager.Instance.SetActionSoundType(file, page, dicOriginalActionSoundTypes);
            }
            catch (System.Exception e)
            {
                //游戏运行时，点击回退按钮，FileManager.Instance为空，抛NullReferenceException
                //当游戏运行时，应该算失效操作，无需做任何处理
                LogHelper.LogError(e);
            }
        }
    }
}
