/*
 * Static helpers that connect the editor's selection state to the action module. Init registers
 * the camera transform getter and the effect helpers once, and Release undoes that. The selection
 * methods resolve ActionSelection and ItemSelection from the Autofac container. Through
 * FileManager's current file and page, they turn selected actions into the items they target, or
 * selected items into their actions, and prefer the action selection whenever it is non-empty.
 * GetSelectedActionStatus sorts those items into text, 3D-group and 2D groups. The remaining
 * methods map an action template id to a display name, a name key and an image name, and
 * GetActionIcon and ReplaceActionIcon load an icon sprite by such a name from an asset bundle.
 */
using PriviZo.FlyingText3D.ItemText;
using PriviZo.MediaComponent;
using PriviZo.Model;
using ND3DPPTCommon;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using _3DPPT_IMAGE;
using PriviZo.ActionComponent;
using System;
using Autofac;

using PriviZo.WordCloud;
using PriviZo.ThreeDChart;
using PriviZo.DynamicNumber;
using SVGImporter;

namespace SylaTec
{

    /// <summary>
    /// 动作辅助类
    /// </summary>
    public static class ActionHelper
    {
        /// <summary>
        /// 动作属性改变时委托(参数：动作列表)
        /// </summary>
        public static Action<List<ActionData>> OnActionDataChanged;

        /// <summary>
        /// Guards Init so its registrations run only once; Release sets it back to false so that a
        /// later Init runs them again.
        /// </summary>
        static bool _isInit = false;

        /// <summary>
        /// 初始化动作模块
        /// </summary>
        public static void Init()
        {
            // Repeated Init calls do nothing until Release. The flag is set only after every
            // initializer has returned, so an exception in one of them leaves it false and the
            // next Init retries all of them.
            if (!_isInit)
            {
                // The lambda reads CameraManager.MainCamera each time the action module calls it,
                // not when Init runs, so the module always gets whatever camera is current then.
                ActionModule.Instance.OnGetCameraTransformFunc = () => CameraManager.MainCamera.transform;
                TextActionEffect.Init();
                VideoActionEffect.Init();
                ActionEffectHelper.InitEffectDict();
                ExtendActionHelper.Init();
                _isInit = true;
            }
        }

        /// <summary>
        /// 释放动作模块
        /// </summary>
        public static void Release()
        {
            // Release does not check _isInit and mirrors Init step by step. It also sets
            // OnActionDataChanged to null, which drops every subscriber, so handlers must
            // subscribe again to be called after the next Init.
            ActionModule.Instance.OnGetCameraTransformFunc = null;
            TextActionEffect.Release();
            VideoActionEffect.Release();
            ActionEffectHelper.ReleaseEffectDict();
            ExtendActionHelper.Release();
            OnActionDataChanged = null;
            _isInit = false;
        }

        /// <summary>
        /// 获取当前选中的动作状态状态类型
        /// </summary>
        /// <returns>当前选中的动作状态状态类型</returns>
        public static SelectedActionStatus GetSelectedActionStatus()
        {
            // The items come from GetSelectedItems, so when actions are selected these are the
            // items those actions target, not the item selection. A null or empty result returns a
            // null status, not one with every flag false.
            var selectedItems = GetSelectedItems();
            if (selectedItems == null || selectedItems.Count == 0) return null;
            bool hasText = false, hasModel = false, has2D = false, hasImage = false, otherObject = false;
            foreach (var item in selectedItems)
            {
                if (!hasText)
                {
                    if (item is ItemText)
                    {
                        hasText = true;
                    }
                }
                if (!hasModel)
                {
                    // Video, audio, chart, word cloud and dynamic number items are counted
                    // together with models as one group.
                    if (item is ItemModel || item is ItemVideo || item is ItemAudio || item is ItemChart || item is ItemWordCloud || item is ItemDynamicNumber)
                    {
                        hasModel = true;
                    }
                }
                if (!has2D)
                {
                    // Any item that is neither text nor one of the grouped types above counts as
                    // 2D.
                    if (!(item is ItemText || item is ItemModel || item is ItemVideo || item is ItemAudio || item is ItemWordCloud || item is ItemChart || item is ItemDynamicNumber))
                    {
                        has2D = true;
                    }
                }
                // Once a 2D item has been seen, every later item of any kind overwrites hasImage
                // and sets otherObject if it is not an ItemImageComp. Example: [image] leaves
                // hasImage true and otherObject false, while [image, model] ends with hasImage
                // false and otherObject true.
                if (has2D)
                {
                    hasImage = item is ItemImageComp;
                    if (!hasImage)
                    {
                        otherObject = true;
                    }
                }

                // Stops early once all three groups are present. hasImage and otherObject then
                // stop updating, which does not change the result because OnlyImage already needs
                // no text and no model.
                if (hasText && hasModel && has2D)
                {
                    break;
                }
            }
            // Worked cases: [text] gives Only3D and OnlyText; [text, model] gives Only3D only;
            // [image] gives Has2D and OnlyImage; a single 2D item that is not an ItemImageComp
            // gives Has2D with OnlyImage false.
            SelectedActionStatus selectedActionStatus = new SelectedActionStatus()
            {
                Has2D = has2D,
                HasModel = hasModel,
                HasText = hasText,
                Only3D = !has2D,
                OnlyText = !has2D && hasText && !hasModel,
                OnlyModel = !has2D && !hasText && hasModel,
                OnlyImage = !(hasText || hasModel || otherObject) && hasImage
            };
            return selectedActionStatus;
        }


        /// <summary>
        /// 切换动作图标
        /// </summary>
        /// <param name="image">图片</param>
        /// <param name="imageName">图片名称</param>
        public static void ReplaceActionIcon(Image image, string imageName)
        {
            // When the image is null or no sprite loads, nothing changes and the previous sprite
            // and size stay. Otherwise SetNativeSize resizes the Image to fit the new sprite.
            if (image == null) return;
            Sprite sprite = GetActionIcon(imageName);
            if (sprite == null) return;
            image.sprite = sprite;
            image.SetNativeSize();
        }

        /// <summary>
        /// 获取图标名称资源
        /// </summary>
        /// <param name="imageName">图标名称</param>
        public static Sprite GetActionIcon(string imageName)
        {
            // An empty name, which GetActionImageName returns for an unknown template id, yields
            // null here, so ReplaceActionIcon leaves its image untouched.
            if (string.IsNullOrEmpty(imageName)) return null;
            string name_suffix = ScreenResolutionHelper.AddDirExtension;
            string manifestPath = ScreenResolutionHelper.ManifestPath;
            string assetBundlePath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/actionicon.ab");
            // When ScreenResolutionHelper supplies a suffix, both the bundle's parent directory
            // and the asset name get it. Example with suffix S: .../3DPPTEditor/actionicon.ab
            // becomes .../3DPPTEditorS/actionicon.ab, and asset Icon becomes IconS.png.
            if (!string.IsNullOrEmpty(name_suffix))
            {
                assetBundlePath = Path.Combine(Path.GetDirectoryName(assetBundlePath) + name_suffix, Path.GetFileName(assetBundlePath));
                imageName += name_suffix;
            }
            // The manifest is passed as a path under streaming assets, or as an empty string when
            // ScreenResolutionHelper gives none.
            return LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(assetBundlePath, imageName + ".png", false, string.IsNullOrEmpty(manifestPath) ? string.Empty : Path.Combine(Application.streamingAssetsPath, manifestPath));
        }

        /// <summary>
        /// 获取当前选中的动作
        /// </summary>
        /// <returns>激活对象</returns>
        public static List<ActionData> GetSelectedActions()
        {
            // The list returned here is ActionSelection's own field, not a copy, so a caller that
            // modifies the result modifies the selection itself.
            var actionDatas = Autofac.DependencyInjection.Container.Resolve<ActionSelection>().GetSelectActions();
            // Only when no action is selected does the method fall back to the actions of the
            // selected items on the current page.
            if (actionDatas == null || actionDatas.Count == 0)
            {
                var selectedItems = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                if (selectedItems != null)
                {
                    // Without a current file and page the fallback is skipped, and the empty or
                    // null action selection is returned as it is.
                    if (FileManager.Instance.CurrentFile != null
                        && FileManager.Instance.CurrentFile.CurrentPage != null
                        )
                    {
                        actionDatas = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, selectedItems);
                    }
                }
            }
            return actionDatas;
        }

        /// <summary>
        /// Returns the items that the selected actions target, or the item selection when no action
        /// is selected.
        /// </summary>
        public static List<PriviZo.DataProvider.BaseData.BaseInstance> GetSelectedItems()
        {
            var actionDatas = Autofac.DependencyInjection.Container.Resolve<ActionSelection>().GetSelectActions();
            List<PriviZo.DataProvider.BaseData.BaseInstance> selectedItems = null;
            // If actions are selected but there is no current file or page, the result is null.
            // When none of the ids resolve, the result is an empty list. In neither case does it
            // fall back to the item selection, unlike GetSelectedActionsAndItems.
            if (actionDatas != null && actionDatas.Count > 0)
            {
                if (FileManager.Instance.CurrentFile != null
                    && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    // Several actions may target one item, so ids are de-duplicated in first-seen
                    // order. Example: actions on items a, b, a give the ids [a, b].
                    List<string> itemIds = new List<string>();
                    actionDatas.ForEach(data =>
                    {
                        if (!itemIds.Contains(data.itemId))
                        {
                            itemIds.Add(data.itemId);
                        }
                    });
                    // Ids that are not found on the current page are skipped, so the list can be
                    // shorter than the id list or even empty.
                    selectedItems = new List<BaseInstance>();
                    itemIds.ForEach(itemId =>
                    {
                        BaseInstance item = FileManager.Instance.CurrentFile.CurrentPage.GetItemByID(itemId);
                        if (item != null)
                        {
                            selectedItems.Add(item);
                        }
                    });
                }
            }
            else
            {
                // With no selected action, the result is whatever ItemSelection returns, which may
                // be null.
                selectedItems = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            }
            return selectedItems;
        }

        /// <summary>
        /// 获取当前选中的动作和Items
        /// </summary>
        public static void GetSelectedActionsAndItems(out List<ActionData> actionDatas, out List<BaseInstance> selectedItems)
        {
            // Both outputs are set on every path. actionDatas starts as the action selection and
            // is replaced only by the item-selection fallback below.
            actionDatas = Autofac.DependencyInjection.Container.Resolve<ActionSelection>().GetSelectActions();
            selectedItems = null;
            if (actionDatas != null && actionDatas.Count > 0)
            {
                if (FileManager.Instance.CurrentFile != null
                    && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    List<string> itemIds = new List<string>();
                    actionDatas.ForEach(data =>
                    {
                        if (!itemIds.Contains(data.itemId)) itemIds.Add(data.itemId);
                    });
                    selectedItems = new List<BaseInstance>();
                    foreach (var itemId in itemIds)
                    {
                        BaseInstance item = FileManager.Instance.CurrentFile.CurrentPage.GetItemByID(itemId);
                        if (item != null)
                        {
                            selectedItems.Add(item);
                        }
                    }
                }
            }
            // Falls back when the action selection is empty, when there is no current page, or
            // when none of its target ids resolve. The item selection then becomes selectedItems,
            // and the actions of those items replace actionDatas.
            if (selectedItems == null || selectedItems.Count == 0)
            {
                selectedItems = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                if (selectedItems != null && selectedItems.Count > 0)
                {
                    if (FileManager.Instance.CurrentFile != null
                        && FileManager.Instance.CurrentFile.CurrentPage != null
                        )
                    {
                        // If the item selection is empty or there is no current page, actionDatas
                        // keeps the action-selection list read at the start.
                        actionDatas = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, selectedItems);
                    }
                }
            }
        }

        /// <summary>
        /// 拷贝动作数据
        /// </summary>
        /// <param name="action">动作</param>
        /// <returns>新动作数据</returns>
        public static ActionData CopyActionData(ActionData action)
        {
            // A null action returns null. For an ActionAssemble parameter, the Target of each
            // nested action is set to null on the caller's own action before the copy is made, so
            // those targets stay null on the source after this call.
            if (action == null) return null;
            (action.baseParam as PriviZo.ActionComponent.ActionAssemble.Param)?.actions.ForEach(actionx =>
            {
                actionx.Target = null;
            });
            // The copy is cast with as, so the result is null if DataConvertHelper returns
            // anything that is not an ActionData.
            return DataConvertHelper.CopyTargetObject(action) as ActionData;
        }

        /// <summary>
        /// 获取动作速率具体值
        /// </summary>
        /// <param name="action">动作</param>
        /// <returns>速率值</returns>
        public static float GetActionSpeedValue(ActionData action)
        {
            // Maps the speed type to a rate that grows with speed: Normal gives 5, VeryFast 20 and
            // VeryVerySlow 0.5. A null action, or a speed type that is not listed, returns 0.
            float speed = 0;
            if (action != null)
            {
                switch (action.speedType)
                {
                    case ActionSpeedType.VeryFast:
                        speed = 20;
                        break;
                    case ActionSpeedType.Fast:
                        speed = 10;
                        break;
                    case ActionSpeedType.Normal:
                        speed = 5;
                        break;
                    case ActionSpeedType.Slow:
                        speed = 3;
                        break;
                    case ActionSpeedType.LittleSlow:
                        speed = 2;
                        break;
                    case ActionSpeedType.VerySlow:
                        speed = 1;
                        break;
                    case ActionSpeedType.VeryVerySlow:
                        speed = 0.5f;
                        break;
                }

            }
            return speed;
        }

        /// <summary>
        /// 根据动作模板Id获取动作名称
        /// </summary>
        /// <param name="actionTemplateId">动作模板ID</param>
        /// <returns>动作名称</returns>
        public static string GetActionName(string actionTemplateId)
        {
            // Unknown or null ids fall through to the empty string. Several entering and exiting
            // variants of one effect, such as ActionBoxIn and ActionBoxOut, share one display
            // name, so the name alone cannot tell them apart.
            string name = string.Empty;
            switch (actionTemplateId)
            {
                case "ActionAppear":
                    name = "出现";
                    break;
                case "ActionFadeIn":
                    name = "淡入";
                    break;
                case "ActionFlyIn":
                    name = "飞入";
                    break;
                case "ActionCircleIn":
                    name = "圆形扩展";
                    break;
                case "ActionWheelIn":
                    name = "轮子";
                    break;
                case "ActionEnlargeIn":
                    name = "放大缩小";
                    break;
                case "ActionRotateEnter":
                    name = "旋转";
                    break;
                case "ActionJumpIn":
                    name = "弹跳";
                    break;
                case "ActionBlindsIn":
                    name = "百叶窗";
                    break;
                case "ActionRhombusIn":
                    name = "菱形";
                    break;
                case "ActionBoxIn":
                    name = "盒状";
                    break;
                case "ActionToyCar":
                    name = "玩具风车";
                    break;
                case "ActionRotateMoveIn":
                    name = "飞旋";
                    break;
                case "ActionSpiral":
                    name = "陀螺旋";
                    break;
                case "ActionFontBold":
                    name = "加粗展示";
                    break;
                case "ActionFlyOut":
                    name = "飞出";
                    break;
                case "ActionWheelOut":
                    name = "轮子";
                    break;
                case "ActionRotateExit":
                    name = "旋转";
                    break;
                case "ActionFadeOut":
                    name = "淡出";
                    break;
                case "ActionEnterFade":
                    name = "进入";
                    break;
                // The two swing ids share one name here and one key in GetActionNameKey, but
                // GetActionImageName gives them different images.
                case "ActionSwingText":
                case "ActionSwing":
                    name = "摇摆";
                    break;
                case "ActionOpenText":
                    name = "展开";
                    break;
                case "ActionFlip":
                    name = "翻转";
                    break;
                case "ActionTurntable":
                    name = "转盘";
                    break;
                case "ActionVariableTurntable":
                    name = "变速转盘";
                    break;
                case "ActionTextFlowLight":
                    name = "扫光";
                    break;
                case "ActionOutFade":
                    name = "退出";
                    break;
                case "ActionDisappear":
                    name = "消失";
                    break;
                case "ActionJumpOut":
                    name = "弹跳";
                    break;
                case "ActionRotateMoveOut":
                    name = "飞旋";
                    break;
                case "ActionBoxOut":
                    name = "盒状";
                    break;
                case "ActionBlindsOut":
                    name = "百叶窗";
                    break;
                case "ActionRhombusOut":
                    name = "菱形";
                    break;
                case "ActionCircleOut":
                    name = "圆形扩展";
                    break;
                case "ActionMoveUp":
                    name = "向上";
                    break;
                case "ActionMoveDown":
                    name = "向下";
                    break;
                case "ActionMoveLeft":
                    name = "向左";
                    break;
                case "ActionMoveRight":
                    name = "向右";
                    break;
                case "ActionMoveRightUp":
                    name = "向右上";
                    break;
                case "ActionMoveRightDown":
                    name = "向右下";
                    break;
            }
            return name;
        }

        /// <summary>
        /// 根据动作模板Id获取动作名称Key
        /// </summary>
        /// <param name="actionTemplateId">动作模板ID</param>
        /// <returns>动作名称Key</returns>
        public static string GetActionNameKey(string actionTemplateId)
        {
            // Covers the same ids as GetActionName and also returns an empty string for unknown
            // ids. Pairs that share a display name, such as the Wheel, Box or Blinds variants,
            // also share a key.
            string nameKey = string.Empty;
            switch (actionTemplateId)
            {
                case "ActionAppear":
                    nameKey = "Animation_Type_Appear";
                    break;
                case "ActionFadeIn":
                    nameKey = "Animation_Type_Fade_In";
                    break;
                case "ActionFlyIn":
                    nameKey = "Animation_Type_Fly_In";
                    break;
                case "ActionCircleIn":
                    nameKey = "Animation_Type_CircularEextension";
                    break;
                case "ActionWheelIn":
                    nameKey = "Animation_Type_Wheel";
                    break;
                case "ActionEnlargeIn":
                    nameKey = "Animation_Type_Zoom_In";
                    break;
                case "ActionRotateEnter":
                    nameKey = "Animation_Type_Rotate";
                    break;
                case "ActionJumpIn":
                    nameKey = "Animation_Type_Jump";
                    break;
                case "ActionBlindsIn":
                    nameKey = "Animation_Type_Blinds";
                    break;
                case "ActionRhombusIn":
                    nameKey = "Animation_Type_Rombo";
                    break;
                case "ActionBoxIn":
                    nameKey = "Animation_Type_Box";
                    break;
                case "ActionToyCar":
                    nameKey = "Animation_Type_ToyCar";
                    break;
                case "ActionRotateMoveIn":
                    nameKey = "Animation_Type_RotateMove";
                    break;
                case "ActionSpiral":
                    nameKey = "Animation_Type_Spin";
                    break;
                case "ActionFontBold":
                    nameKey = "Animation_Type_Bold_Flash";
                    break;
                case "ActionFlyOut":
                    nameKey = "Animation_Type_FlyOut";
                    break;
                case "ActionWheelOut":
                    nameKey = "Animation_Type_Wheel";
                    break;
                case "ActionRotateExit":
                    nameKey = "Animation_Type_Rotate";
                    break;
                case "ActionFadeOut":
                    nameKey = "Animation_Type_Fade_Out";
                    break;
                case "ActionEnterFade":
                    nameKey = "Animation_Entrance";
                    break;
                case "ActionSwingText":
                case "ActionSwing":
                    nameKey = "Animation_Text_Swing";
                    break;
                case "ActionOpenText":
                    nameKey = "Animation_Text_Open";
                    break;
                case "ActionFlip":
                    nameKey = "Animation_Text_Flip";
                    break;
                case "ActionTurntable":
                    nameKey = "Animation_Text_Turntable";
                    break;
                case "ActionVariableTurntable":
                    nameKey = "Animation_Text_VaribaleTurntable";
                    break;
                case "ActionTextFlowLight":
                    nameKey = "Animation_Text_FlowLight";
                    break;
                case "ActionOutFade":
                    nameKey = "Animation_Title_Exit";
                    break;
                case "ActionDisappear":
                    nameKey = "Animation_Type_Exit_Disappear";
                    break;
                case "ActionJumpOut":
                    nameKey = "Animation_Type_Jump";
                    break;
                case "ActionRotateMoveOut":
                    nameKey = "Animation_Type_RotateMove";
                    break;
                case "ActionBoxOut":
                    nameKey = "Animation_Type_Box";
                    break;
                case "ActionBlindsOut":
                    nameKey = "Animation_Type_Blinds";
                    break;
                case "ActionRhombusOut":
                    nameKey = "Animation_Type_Rombo";
                    break;
                case "ActionCircleOut":
                    nameKey = "Animation_Type_CircularEextension";
                    break;
                case "ActionMoveUp":
                    nameKey = "Animation_Type_Up";
                    break;
                case "ActionMoveDown":
                    nameKey = "Animation_Type_Down";
                    break;
                case "ActionMoveLeft":
                    nameKey = "Animation_Type_Left";
                    break;
                case "ActionMoveRight":
                    nameKey = "Animation_Type_Right";
                    break;
                case "ActionMoveRightUp":
                    // The RightUp and RightDown move ids map to keys with a TIP_ prefix, while
                    // every other id maps to an Animation_ key.
                    nameKey = "TIP_ActionItemMoveRightUp";
                    break;
                case "ActionMoveRightDown":
                    nameKey = "TIP_ActionItemMoveRightDown";
                    break;
            }
            return nameKey;
        }

        /// <summary>
        /// 返回动作对应图片名称
        /// </summary>
        /// <param name="actionTemplateId">动作模板</param>
        /// <returns>图片名称</returns>
        public static string GetActionImageName(string actionTemplateId)
        {
            // Unknown or null ids give an empty string. Passed to GetActionIcon, that empty string
            // makes it return null, so no icon is loaded.
            string imageName = string.Empty;
            switch (actionTemplateId)
            {
                case "ActionAppear":
                    imageName = "Action_Item_Appear";
                    break;
                case "ActionBlindsIn":
                    imageName = "ActionItemBlindIn";
                    break;
                case "ActionFlyIn":
                    imageName = "Action_Item_FlyIn";
                    break;
                case "ActionRhombusIn":
                    imageName = "ActionItemRhombusIn";
                    break;
                case "ActionWheelIn":
                    imageName = "Action_Item_WheelIn";
                    break;
                case "ActionCircleIn":
                    imageName = "ActionItemCircleIn";
                    break;
                case "ActionBoxIn":
                    imageName = "ActionItemBoxIn";
                    break;
                case "ActionJumpIn":
                    imageName = "Action_Item_JumpIn";
                    break;
                case "ActionRotateEnter":
                    imageName = "Action_Item_RotateIn";
                    break;
                case "ActionToyCar":
                    imageName = "ActionItemToyCar";
                    break;
                case "ActionRotateMoveIn":
                    imageName = "ActionItemRotateMoveIn";
                    break;
                case "ActionFadeIn":
                    imageName = "Action_Item_FadeIn";
                    break;
                case "ActionEnlargeIn":
                    imageName = "Action_Item_EnlargeShrink";
                    break;
                case "ActionSpiral":
                    imageName = "Action_Item_Gyroscope";
                    break;
                case "ActionFontBold":
                    imageName = "Action_Item_BoldShow";
                    break;
                case "ActionDisappear":
                    imageName = "Action_Item_Disappear";
                    break;
                case "ActionFlyOut":
                    imageName = "Action_Item_FlyOut";
                    break;
                case "ActionWheelOut":
                    imageName = "Action_Item_WheelOut";
                    break;
                case "ActionCircleOut":
                    imageName = "ActionItemCircleOut";
                    break;
                case "ActionJumpOut":
                    imageName = "Action_Item_JumpOut";
                    break;
                case "ActionBoxOut":
                    imageName = "ActionItemBoxOut";
                    break;
                case "ActionRotateExit":
                    imageName = "Action_Item_RotateOut";
                    break;
                case "ActionFadeOut":
                    imageName = "Action_Item_FadeOut";
                    break;
                case "ActionEnterFade":
                    imageName = "Action_Item_Enter_Fade_Normal";
                    break;
                case "ActionSwingText":
                    imageName = "Action_Item_Swing_Normal";
                    break;
                case "ActionOpenText":
                    imageName = "Action_Item_Open_Text_Normal";
                    break;
                case "ActionFlip":
                    imageName = "Action_Item_Flip_Normal";
                    break;
                case "ActionTurntable":
                    imageName = "Action_Item_Turntable_Normal";
                    break;

                case "ActionVariableTurntable":
                    imageName = "Action_Item_Variable_Turntable_Normal";
                    break;
                // ActionSwing gets its own model image, while ActionSwingText keeps the plain
                // swing image.
                case "ActionSwing":
                    imageName = "Action_Item_Swing_Normal_Model";
                    break;
                case "ActionTextFlowLight":
                    imageName = "Action_Item_Flow_Light_Normal";
                    break;
                case "ActionOutFade":
                    imageName = "Action_Item_Out_Fade_Normal";
                    break;
                case "ActionBlindsOut":
                    imageName = "ActionItemBlindsOut";
                    break;
                case "ActionRhombusOut":
                    imageName = "ActionItemRhombusOut";
                    break;
                case "ActionRotateMoveOut":
                    imageName = "ActionItemRotateMoveOut";
                    break;
                case "ActionMoveUp":
                    imageName = "ActionItemMoveUp";
                    break;
                case "ActionMoveDown":
                    imageName = "ActionItemMoveDown";
                    break;
                case "ActionMoveLeft":
                    imageName = "ActionItemMoveLeft";
                    break;
                case "ActionMoveRight":
                    imageName = "ActionItemMoveRight";
                    break;
                case "ActionMoveRightUp":
                    imageName = "Action_Item_MoveRightUp";
                    break;
                case "ActionMoveRightDown":
                    imageName = "ActionItemMoveRightDown";
                    break;
            }
            return imageName;
        }
    }
}
