/*
 * Undo record for changing one parameter of several text actions through reflection on each
 * action's baseParam object. The caller supplies each action with its previous value, plus one new
 * value and a way to find the field: a field type, a field name or both. Redo writes the new value
 * into the matching field of every action. Undo writes back each action's own previous value.
 */
using System;
using PriviZo.ActionComponent;
using PriviZo.UndoRedo;
using System.Collections.Generic;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using System.Reflection;

namespace EltaTix.UndoRedoOperations
{
    //文本动作特效组合设定的undo/redo
    public class UndoRedoActionTextEffectModify : UndoRedoOperation
    {
        private PriviZo.PPTFile.FileInstance file = null;
        private PriviZo.PPTPage.PageInstance page = null;

        /// <summary>
        /// Keys are the edited actions; each value is that action's field value before the change
        /// and is what undo restores.
        /// </summary>
        private Dictionary<ActionData, object> dicChangedActionDatas = null;
        private object newValue = null;
        private Type type = null;
        private string fieldName = string.Empty;

        //创建
        public UndoRedoActionTextEffectModify(PriviZo.PPTFile.FileInstance file, PriviZo.PPTPage.PageInstance page, Dictionary<ActionData, object> dicChangedActionDatas, object value, Type type, string fieldName)
        {
            this.file = file;
            this.page = page;
            this.dicChangedActionDatas = dicChangedActionDatas;
            this.type = type;
            this.fieldName = fieldName;
            newValue = value;
        }

        public override void Redo()
        {
            if (file == null || page == null || dicChangedActionDatas == null || dicChangedActionDatas.Count <= 0)
                return;

            try
            {
                foreach (var action in dicChangedActionDatas.Keys)
                {
                    var all_fieldinfos = action.baseParam.GetType().GetFields();
                    // Fields are scanned in GetFields order, and the first one whose type equals
                    // type or whose name equals fieldName is set before the scan stops. Example:
                    // with type string and fieldName "size", a string field listed before size is
                    // the one that changes.
                    foreach (var fieldInfo in all_fieldinfos)
                    {
                        // A null type skips the type test and an empty fieldName skips the name
                        // test; with both unset, no field is written.
                        if (type != null && fieldInfo.FieldType == type)
                        {
                            fieldInfo.SetValue(action.baseParam, newValue);
                            break;
                        }
                        if (!string.IsNullOrEmpty(fieldName) && fieldInfo.Name.Equals(fieldName))
                        {
                            fieldInfo.SetValue(action.baseParam, newValue);
                            break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        public override void Undo()
        {
            if (file == null || page == null || dicChangedActionDatas == null || dicChangedActionDatas.Count <= 0)
                return;

            try
            {
                foreach (var action in dicChangedActionDatas.Keys)
                {
                    var all_fieldinfos = action.baseParam.GetType().GetFields();
                    foreach (var fieldInfo in all_fieldinfos)
                    {
                        if (type != null && fieldInfo.FieldType == type)
                        {
                            // Indexing the dictionary with the current key always finds a value,
                            // because the loop runs over the dictionary's own keys.
                            fieldInfo.SetValue(action.baseParam, dicChangedActionDatas[action]);
                            break;
                        }
                        if (!string.IsNullOrEmpty(fieldName) && fieldInfo.Name.Equals(fieldName))
                        {
                            fieldInfo.SetValue(action.baseParam, dicChangedActionDatas[action]);
                            break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e);
            }
        }
    }
}
