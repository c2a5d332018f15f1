/*
 * Undo record for setting one speed type on a group of actions. The constructor remembers each
 * action's current speed as the original and the requested speed as the target, both keyed by the
 * action object. Redo applies the target map and undo applies the original map through
 * FileManager.SetActionSpeedType for the stored file and page.
 */
using System;
using PriviZo.ActionComponent;
using PriviZo.UndoRedo;
using System.Collections.Generic;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    //动作速度类型设置的undo/redo
    internal class UndoRedoActionSpeedTypeModify : UndoRedoOperation
    {
        private PriviZo.PPTFile.FileInstance file = null;
        private PriviZo.PPTPage.PageInstance page = null;

        private Dictionary<ActionData, ActionSpeedType> dicOriginalActionSpeedTypes = null;
        private Dictionary<ActionData, ActionSpeedType> dicSetActionSpeedTypes = null;

        //创建
        public UndoRedoActionSpeedTypeModify(PriviZo.PPTFile.FileInstance file,PriviZo.PPTPage.PageInstance page, List<ActionData> listActions,ActionSpeedType speedType)
        {
            this.file = file;
            this.page = page;
            // A null or empty list leaves both maps null, which makes redo and undo return at
            // once; null actions are skipped.
            if (listActions != null && listActions.Count > 0)
            {
                dicOriginalActionSpeedTypes = new Dictionary<ActionData, ActionSpeedType>();
                dicSetActionSpeedTypes = new Dictionary<ActionData, ActionSpeedType>();

                for (int i = 0; i < listActions.Count; i++)
                {
                    ActionData item = listActions[i];
                    if (item != null)
                    {
                        dicOriginalActionSpeedTypes[item] = item.speedType;
                        dicSetActionSpeedTypes[item] = speedType;
                    }
                }
            }
        }

        public override void Redo()
        {
            if (file == null || page == null || dicSetActionSpeedTypes == null || dicSetActionSpeedTypes.Count <= 0)
                return;

            try
            {
                FileManager.Instance.SetActionSpeedType(file, page, dicSetActionSpeedTypes);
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
            if (file == null || page == null || dicOriginalActionSpeedTypes == null || dicOriginalActionSpeedTypes.Count <= 0)
                return;

            try
            {
                FileManager.Instance.SetActionSpeedType(file, page, dicOriginalActionSpeedTypes);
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
