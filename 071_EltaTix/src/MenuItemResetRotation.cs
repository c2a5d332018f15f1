/*
 * Builds the context-menu entry that puts every selected item back to its stored original
 * rotation, and records the change as one undo step. On click, each item's transform data is
 * saved, its root's local rotation is set from OriginRotation, the item is synced, and a modify
 * operation is kept only if it reports a change. All kept operations are added to the undo manager
 * as one multi-operation, and the page is snapshotted. Afterwards the entry marks itself inactive
 * and refreshes its look. HaveRotationChange compares each item's current rotation with its
 * origin, using angles normalized into [0, 360).
 */
using System.Collections.Generic;
using System.IO;
using Autofac;
using GalroRo;
using PriviZo.WordCloud;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemResetRotation : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),"ContextMenuItemPrefabWithoutChildMenu");
            if(null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if(null != Name)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Common_Operation_ResetRotation");
                }
                else if(null == Name)
                {
                    // Setup problems in this class are logged at Warning level, not Error.
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Warning);
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if(null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Warning);
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if(null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Warning);
                }
                // The icon and label state is set through RefreshInteractable, which DoClick also
                // calls after a reset.
                RefreshInteractable();
            }
            else if(null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Warning);
            }
            return obj;
        }

        /// <summary>
        /// 鼠标按下时
        /// </summary>
        protected override void DoDown()
        {
            base.DoDown();
        }

        /// <summary>
        /// 鼠标点击时
        /// </summary>
        protected override void DoClick()
        {
            base.DoClick();

            // With an empty or null selection the reset loop is skipped, but the entry is still
            // marked inactive and the statistic event is still sent.
            List<BaseInstance> listItems = ResolutionExtensions.Resolve<ItemSelection>(DependencyInjection.Container).GetSelectedItems();
            if(null != listItems && listItems.Count > 0)
            {
                // Collects one modify operation per changed item, so a single undo reverts the
                // whole reset.
                List<PriviZo.UndoRedo.UndoRedoOperation> listUndoRedo = new List<PriviZo.UndoRedo.UndoRedoOperation>();
                for(int i = 0; i < listItems.Count; i++)
                {
                    BaseInstance item = listItems[i];
                    //记录撤销重做数据
                    Vector3 savepos = item.Data.LocalPosition;
                    // The before values, together with the width and height, are captured before
                    // any transform change and become the undo state.
                    Vector3 saverotation = item.Data.LocalRotation;
                    Vector3 savescale = item.Data.LocalScale;
                    float saveWidth = item.Data.Width;
                    float saveHeight = item.Data.Height;

                    GameObject root = item.Root;
                    // The presence of ModelBoundsRange on the root selects between the two reset
                    // paths below.
                    BasicOperation.ModelBoundsRange component = root.GetComponent<BasicOperation.ModelBoundsRange>();
                    if (null == component)
                    {
                        // The center is measured before and after the rotation reset so the object
                        // can be shifted back to where it visually was. For example, a center at
                        // (0,1,0) that moves to (0.5,1,0) gives position += (-0.5,0,0).
                        Vector3 center = BasicOperation.PositionHelper.GetGObjCenterPosition(root);
                        root.transform.localRotation = Quaternion.Euler(item.Data.OriginRotation);
                        Vector3 resetCenter = BasicOperation.PositionHelper.GetGObjCenterPosition(root);

                        // Without this shift the item would visibly jump if rotating about its
                        // pivot moves its center.
                        root.transform.position += center - resetCenter;
                    }
                    else
                    {
                        //停止动作
                        BasicOperation.DynamicAnimationUtility.StopAnimation(new GameObject[] { root });

                        //播放动作
                        BasicOperation.DynamicAnimationUtility.PlayAnimation(new GameObject[] { root });

                        // On this path the animation is stopped and restarted before the rotation
                        // is set, and no center correction is applied.
                        root.transform.localRotation = Quaternion.Euler(item.Data.OriginRotation);
                    }
                    // The item.Data values read after this call are used as the after-state of the
                    // undo operation.
                    item.SyncData();
                    if(item is ItemWordCloud)
                    {
                        (item as ItemWordCloud).RefreshTransfrom();
                    }

                    //加入撤销重做操作
                    SylaTec.UndoRedoItemModify modifyOp = new SylaTec.UndoRedoItemModify(
                        FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, item,
                        savepos, saverotation, savescale, saveWidth,saveHeight,
                        item.Data.LocalPosition, item.Data.LocalRotation, item.Data.LocalScale,
                        item.Data.Width,item.Data.Height);
                    // Items whose before and after states match are left out, so a reset that
                    // changes nothing adds no undo entry.
                    if(modifyOp.HaveChange())
                    {
                        listUndoRedo.Add(modifyOp);
                    }
                }

                // When no item changed, nothing goes to the undo manager and no snapshot is taken.
                if(listUndoRedo.Count > 0)
                {
                    SylaTec.UndoRedoOperations.UndoRedoMultiOperations operation = new SylaTec.UndoRedoOperations.UndoRedoMultiOperations(listUndoRedo);
                    PriviZo.UndoRedo.UndoRedoManager.Instance.AddOperation(operation);
                    // The current page is snapshotted only after the undo step has been added.
                    SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                }
            }

            // After a reset the entry switches to the inactive look; the flag is not cleared again
            // here.
            IsActive = false;
            RefreshInteractable();
            // When aix is set, the background sprite is cleared and the flag reset, so this
            // happens at most once per setting.
            if (aix)
            {
                BG.sprite = null;
                aix = false;
            }

            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.MainStageArea_ItemRightKey_ResetRotate));
        }

        /// <summary>
        /// Inactive entries get the inactive sprite and a color-wrapped label; active entries get
        /// the normal sprite and an unchanged label.
        /// </summary>
        private void RefreshInteractable()
        {
            if(!IsActive)
            {
                if (null != Name)
                {
                    Icon.sprite =  LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Reset_Rotation_dis");
                    Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                }
            }
            else
            {
                
                Icon.sprite =  LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Reset_Rotation_nor");
            }
        }

        /// <summary>
        /// Returns true as soon as any item's normalized rotation differs from its OriginRotation
        /// on any axis. It returns false for a null or empty list, or when every item matches.
        /// </summary>
        public bool HaveRotationChange(List<BaseInstance> items)
        {
            if(null != items && items.Count > 0)
            {
                for(int i = 0; i < items.Count; i++)
                {
                    if(!EqualRotation(items[i].Data.LocalRotation, items[i].Data.OriginRotation))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each axis is normalized into [0, 360) and then compared within 0.0001 degrees, so 370
        /// and 10 count as equal.
        /// </summary>
        private bool EqualRotation(Vector3 rotation1, Vector3 rotation2)
        {
            return Mathf.Abs(RegularAngle(rotation1.x) - RegularAngle(rotation2.x)) < 0.0001f &&
                   Mathf.Abs(RegularAngle(rotation1.y) - RegularAngle(rotation2.y)) < 0.0001f &&
                   Mathf.Abs(RegularAngle(rotation1.z) - RegularAngle(rotation2.z)) < 0.0001f;
        }

        /// <summary>
        /// Recursively adds or subtracts 360 until the angle is in [0, 360); for example, 725
        /// becomes 365 and then 5, and -30 becomes 330.
        /// </summary>
        private float RegularAngle(float angle)
        {
            if(angle >= 360.0f)
            {
                angle -= 360.0f;

                angle = RegularAngle(angle);
            }
            else if(angle < 0.0f)
            {
                angle += 360.0f;

                angle = RegularAngle(angle);
            }

            return angle;
        }
    }
}
