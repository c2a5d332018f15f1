/*
 * Renders one animation row of the parse report, showing the old animation name and a dropdown of
 * replacement animation types. OnRefresh binds a ParseResultAnimItemData, seeds _newActionID from
 * it and selects the matching option. DropdownValueChanged then updates _newActionID as the user
 * picks. Callers use HasChange, GetActionDatas and GetNewAnim to apply the choice. The option
 * list, with localized labels and icons from an asset bundle, is built once and shared by all rows
 * through static fields.
 */
using System.Collections.Generic;
using ND3DPPTCommon;
using EltaTix.UI;
using PriviZo.ActionComponent;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class ParseResultAnimScrollItemView : CustomScrollItemView
    {
        /// <summary>
        /// Counts rows that have run Awake but not yet Start; when it falls back to zero, the
        /// shared list and bundle path are dropped and rebuilt on next demand.
        /// </summary>
        private static int count;
        private static string _animAbPath;

        private ParseResultAnimItemData _itemData;
        private ActionTypeID _newActionID;
        private CustomDropdown _animDropdown;
        /// <summary>
        /// Shared by every row, so all dropdowns hold the same option objects.
        /// </summary>
        private static List<ParseReportAnimOptionData> _animList;

        public bool HasChange()
        {
            // True once the dropdown selection differs from the id the row was bound with.
            return _itemData.newActionID != _newActionID;
        }

        public List<ActionData> GetActionDatas()
        {
            return _itemData.animList;
        }

        public ActionTypeID GetNewAnim()
        {
            return _newActionID;
        }

        void Awake()
        {
            count++;
            // The path is static, so every row's Awake reassigns the same value.
            _animAbPath = Application.streamingAssetsPath + "/ThirdPlugins/3DPPTEditor/actionicon.ab";
        }

        void Start()
        {
            count--;
            // E.g. three rows created in one frame: count goes 1, 2, 3 in Awake, then 2, 1, 0 in
            // Start, and only the last Start clears the caches.
            if (count == 0)
            {
                _animList = null;
                _animAbPath = null;
            }
        }

        protected override void OnRefresh(IScrollItemData viewData)
        {
            base.OnRefresh(viewData);

            // Any other item type, or null, throws, since the row cannot be bound.
            _itemData = viewData as ParseResultAnimItemData;
            if (_itemData == null)
                throw new System.ArgumentNullException("itemData");

            var oldFontName = transform.Find("OldEffectName").GetComponent<Text>();
            oldFontName.text = _itemData.oldAnimName;

            // Reset from the data on each refresh so a reused row does not carry a previous item's
            // selection.
            _newActionID = _itemData.newActionID;
            // The CustomDropdown and its listeners are set up once per row view; later refreshes
            // reuse them.
            if (_animDropdown == null)
            {
                _animDropdown = transform.Find("Dropdown").gameObject.AddComponent<CustomDropdown>();

                _animDropdown.captionText = _animDropdown.transform.Find("Label").GetComponent<Text>();
                _animDropdown.captionImage = _animDropdown.transform.Find("Ico").GetComponent<Image>();
                _animDropdown.template = _animDropdown.transform.Find("Template") as RectTransform;

                Transform tItem = _animDropdown.template.Find("Viewport/Content/Item/");
                _animDropdown.itemText = tItem.Find("Item Label").GetComponent<Text>();
                _animDropdown.itemImage = tItem.Find("Ico").GetComponent<Image>();
                _animDropdown.onValueChanged.AddListener(DropdownValueChanged);
                _animDropdown.onShowDropDownList.AddListener(() => { ParseReportStatistic.ShowAnimList(); });
            }
            // Cleared before adding so repeated refreshes do not stack duplicate options.
            _animDropdown.ClearOptions();

            List<ParseReportAnimOptionData> datas = GetActionList();
            // The identity conversion works because each option is itself a Dropdown.OptionData;
            // DropdownValueChanged casts it back.
            _animDropdown.AddOptions(datas.ConvertAll<Dropdown.OptionData>(x => x));
            // 查找对应的动画类别
            int idx = datas.FindIndex(x => x.actionTypeId == _newActionID);
            // When the id is not in the list, FindIndex gives -1 and the dropdown keeps its
            // current index.
            if (idx > -1)
                _animDropdown.value = idx;
        }

        private void DropdownValueChanged(int value)
        {
            // Reads the id back from the option object at the chosen index, so list order decides
            // the mapping; e.g. index 0 is the None entry.
            var obj = _animDropdown.GetOptionData(value) as ParseReportAnimOptionData;
            _newActionID = obj.actionTypeId;
        }

        private List<ParseReportAnimOptionData> GetActionList()
        {
            if (_animList == null)
            {
                // Start may have cleared the path, so it is restored before the icons load.
                if (_animAbPath == null)
                    _animAbPath = Application.streamingAssetsPath + "/ThirdPlugins/3DPPTEditor/actionicon.ab";
                _animList = GetSupportedAnimList();
            }

            return _animList;
        }

        /// <summary>
        /// Builds 33 options in a fixed order: None, then 12 entrance, 3 emphasis, 11 exit and 6
        /// motion-path types; this order is the dropdown index order.
        /// </summary>
        private List<ParseReportAnimOptionData> GetSupportedAnimList()
        {
            var list = new List<ParseReportAnimOptionData>();

            // None
            list.Add(GetAnimByKey(ActionTypeID.None, null, "ShapeExpandPart_None", "Action_Item_None"));

            // 进入
            var animGroupName = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Animation_Text_Entrance");
            // Each entry in a group gets the group's localized name as a prefix.
            list.Add(GetAnimByKey(ActionTypeID.Appear, animGroupName, "Animation_Type_Appear", "Action_Item_Appear"));
            list.Add(GetAnimByKey(ActionTypeID.FadeIn, animGroupName, "Animation_Type_Fade_In", "Action_Item_FadeIn"));
            list.Add(GetAnimByKey(ActionTypeID.FlyIn, animGroupName, "Animation_Type_Fly_In", "Action_Item_FlyIn"));
            list.Add(GetAnimByKey(ActionTypeID.WheelIn, animGroupName, "Animation_Type_Wheel", "Action_Item_WheelIn"));
            list.Add(GetAnimByKey(ActionTypeID.RotateIn, animGroupName, "Animation_Type_Rotate", "Action_Item_RotateIn"));
            list.Add(GetAnimByKey(ActionTypeID.JumpIn, animGroupName, "Animation_Type_Jump", "Action_Item_JumpIn"));
            list.Add(GetAnimByKey(ActionTypeID.BlindIn, animGroupName, "Animation_Type_Blinds", "ActionItemBlindIn"));
            list.Add(GetAnimByKey(ActionTypeID.RhombusIn, animGroupName, "Animation_Type_Rombo", "ActionItemRhombusIn"));
            list.Add(GetAnimByKey(ActionTypeID.CircleIn, animGroupName, "Animation_Type_CircularEextension", "ActionItemCircleIn"));
            list.Add(GetAnimByKey(ActionTypeID.BoxIn, animGroupName, "Animation_Type_Box", "ActionItemBoxIn"));
            list.Add(GetAnimByKey(ActionTypeID.RotateMoveIn, animGroupName, "Animation_Type_RotateMove", "ActionItemRotateMoveIn"));
            list.Add(GetAnimByKey(ActionTypeID.ToyCar, animGroupName, "Animation_Type_ToyCar", "ActionItemToyCar"));

            // 强调
            animGroupName = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Animation_Emphasis");
            list.Add(GetAnimByKey(ActionTypeID.Gyroscope, animGroupName, "Animation_Type_Spin", "Action_Item_Gyroscope"));
            list.Add(GetAnimByKey(ActionTypeID.EnlargeShrink, animGroupName, "Animation_Type_Zoom_In", "Action_Item_EnlargeShrink"));
            list.Add(GetAnimByKey(ActionTypeID.BoldShow, animGroupName, "Animation_Type_Bold_Flash", "Action_Item_BoldShow"));

            // 退出
            animGroupName = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Animation_Exit");
            list.Add(GetAnimByKey(ActionTypeID.Disappear, animGroupName, "Animation_Type_Exit_Disappear", "Action_Item_Disappear"));
            list.Add(GetAnimByKey(ActionTypeID.FadeOut, animGroupName, "Animation_Type_Fade_Out", "Action_Item_FadeOut"));
            list.Add(GetAnimByKey(ActionTypeID.FlyOut, animGroupName, "Animation_Type_FlyOut", "Action_Item_FlyOut"));
            // Several exit types reuse the entrance label keys (wheel, rotate, jump, blinds and
            // others); the group prefix is what tells them apart.
            list.Add(GetAnimByKey(ActionTypeID.WheelOut, animGroupName, "Animation_Type_Wheel", "Action_Item_WheelOut"));
            list.Add(GetAnimByKey(ActionTypeID.RotateOut, animGroupName, "Animation_Type_Rotate", "Action_Item_RotateOut"));
            list.Add(GetAnimByKey(ActionTypeID.JumpOut, animGroupName, "Animation_Type_Jump", "Action_Item_JumpOut"));
            list.Add(GetAnimByKey(ActionTypeID.BlindsOut, animGroupName, "Animation_Type_Blinds", "ActionItemBlindsOut"));
            list.Add(GetAnimByKey(ActionTypeID.RhombusOut, animGroupName, "Animation_Type_Rombo", "ActionItemRhombusOut"));
            list.Add(GetAnimByKey(ActionTypeID.CircleOut, animGroupName, "Animation_Type_CircularEextension", "ActionItemCircleOut"));
            list.Add(GetAnimByKey(ActionTypeID.BoxOut, animGroupName, "Animation_Type_Box", "ActionItemBoxOut"));
            list.Add(GetAnimByKey(ActionTypeID.RotateMoveOut, animGroupName, "Animation_Type_RotateMove", "ActionItemRotateMoveOut"));

            // 动作路径
            animGroupName = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Animation_Motion_Paths");
            list.Add(GetAnimByKey(ActionTypeID.MoveUp, animGroupName, "Animation_Type_Up", "ActionItemMoveUp"));
            list.Add(GetAnimByKey(ActionTypeID.MoveDown, animGroupName, "Animation_Type_Down", "ActionItemMoveDown"));
            list.Add(GetAnimByKey(ActionTypeID.MoveLeft, animGroupName, "Animation_Type_Left", "ActionItemMoveLeft"));
            list.Add(GetAnimByKey(ActionTypeID.MoveRight, animGroupName, "Animation_Type_Right", "ActionItemMoveRight"));
            list.Add(GetAnimByKey(ActionTypeID.MoveRightUp, animGroupName, "Animation_Type_DiagonalUpRight", "Action_Item_MoveRightUp"));
            list.Add(GetAnimByKey(ActionTypeID.MoveRightDown, animGroupName, "Animation_Type_DiagonalDownRight", "ActionItemMoveRightDown"));

            return list;
        }

        private ParseReportAnimOptionData GetAnimByKey(ActionTypeID actionTypeID, string pre, string languageKey, string imgName)
        {
            var data = new ParseReportAnimOptionData();
            data.actionTypeId = actionTypeID;
            // The label is the localized name, prefixed with the group and a hyphen when pre is
            // non-empty: group text G and name text N give "G-N", and the None entry passes null
            // and shows N alone.
            data.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID(languageKey);
            if (!string.IsNullOrEmpty(pre))
                data.text = pre + "-" + data.text;

            // The icon file name is imgName plus ".png", e.g. Action_Item_Appear.png, loaded from
            // the shared bundle path.
            data.image = LoadAssetsByAssetBundle.Instance.LoadAsset<Sprite>(_animAbPath, imgName + ".png", true);
            return data;
        }
    }
}
