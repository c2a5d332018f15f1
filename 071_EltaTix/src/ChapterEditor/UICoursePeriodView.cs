/*
 * Shows the four teaching-period buttons and marks which one is chosen. Awake sets the bound
 * fields, writes the fixed prompt and loads the normal and pressed background sprites. InitShow
 * resets every group to the unselected look, then applies the selected look to at most one group,
 * chosen by index 0 to 3. RegisterAction connects each button to one callback that reports the
 * button's index, so the caller decides what a click does and calls InitShow again to redraw.
 */
using PriviZo.ChapterSelection;
using System;
using UnityEngine;
using UnityEngine.UI;
using ND3DPPTCommon.Extension;

namespace EltaTix.ChapterEditor
{
    public class UICoursePeriodView : MonoBehaviour
    {
        /// <summary>
        /// Title and info colours for the unselected and selected states. All four groups use the
        /// same pairs, and each Update*Show method picks one pair per state.
        /// </summary>
        private readonly Color32 _titleNormalColor = new Color32(0xCC, 0xCC, 0xCC, 0xff);
        private readonly Color32 _titleSelectColor = new Color32(0xF8, 0xBB, 0x43, 0xff);
        private readonly Color32 _infoNormalColor = new Color32(0xA4, 0xA4, 0xA4, 0xff);
        private readonly Color32 _inofSelectColor = new Color32(0x9F, 0x92, 0x78, 0xff);
        
        /// <summary>
        /// Each attributed field names a child path under this object and the component type
        /// expected there. Nothing else in this class assigns these fields, so the paths must match
        /// the hierarchy.
        /// </summary>
        [TransformBindAttribute("title", typeof(Text))]
        private Text _periodInfoText;

        [TransformBindAttribute("chosegroup/primary", typeof(Button))]
        private Button _primaryBtn;

        [TransformBindAttribute("chosegroup/primary/icon-normal", typeof(Image))]
        private Image _primaryIconNormal;

        [TransformBindAttribute("chosegroup/primary/icon-select", typeof(Image))]
        private Image _primaryIconSelect;

        [TransformBindAttribute("chosegroup/primary/primarytitle", typeof(Text))]
        private Text _primaryTitle;

        [TransformBindAttribute("chosegroup/primary/primaryinfo", typeof(Text))]
        private Text _primaryInfo;

        [TransformBindAttribute("chosegroup/middle", typeof(Button))]
        private Button _middleBtn;

        [TransformBindAttribute("chosegroup/middle/icon-normal", typeof(Image))]
        private Image _middleIconNormal;

        [TransformBindAttribute("chosegroup/middle/icon-select", typeof(Image))]
        private Image _middleIconSelect;

        [TransformBindAttribute("chosegroup/middle/middletitle", typeof(Text))]
        private Text _middleTitle;

        [TransformBindAttribute("chosegroup/middle/middleinfo", typeof(Text))]
        private Text _middleInfo;

        [TransformBindAttribute("chosegroup/seniorhigh", typeof(Button))]
        private Button _seniorBtn;

        [TransformBindAttribute("chosegroup/seniorhigh/icon-normal", typeof(Image))]
        private Image _seniorIconNormal;

        [TransformBindAttribute("chosegroup/seniorhigh/icon-select", typeof(Image))]
        private Image _seniorIconSelect;

        [TransformBindAttribute("chosegroup/seniorhigh/seniortitle", typeof(Text))]
        private Text _seniorTitle;

        [TransformBindAttribute("chosegroup/seniorhigh/seniorinfo", typeof(Text))]
        private Text _seniorInfo;

        [TransformBindAttribute("chosegroup/other", typeof(Button))]
        private Button _otherBtn;

        [TransformBindAttribute("chosegroup/other/icon-normal", typeof(Image))]
        private Image _otherIconNormal;

        [TransformBindAttribute("chosegroup/other/icon-select", typeof(Image))]
        private Image _otherIconSelect;

        [TransformBindAttribute("chosegroup/other/othertitle", typeof(Text))]
        private Text _otherTitle;

        [TransformBindAttribute("chosegroup/other/otherinfo", typeof(Text))]
        private Text _otherInfo;

        /// <summary>
        /// Font sizes for the two states. Selecting a group grows its title from 24 to 28 and its
        /// info line from 14 to 16.
        /// </summary>
        private const int TitleNormalSize = 24;
        private const int TitleSelectSize = 28;
        private const int InfoNormalSize = 14;
        private const int InfoSelectSize = 16;
        /// <summary>
        /// Fixed prompt written into the title text once in Awake. It does not change with the
        /// selection.
        /// </summary>
        private const string InfoText = "请选择您教学的阶段，您将获得对应的教学资源";

        /// <summary>
        /// Button backgrounds shared by all four groups. The Update*Show methods only swap these
        /// references.
        /// </summary>
        private Sprite _bgNormal;
        private Sprite _bgPress;

        private void Awake()
        {
            // Runs first because the next line already reads _periodInfoText, which has no other
            // assignment in this class.
            UiBind.AutoSetField(this,transform);
            _periodInfoText.text = UICoursePeriodView.InfoText;

            // Both sprites must be loaded before InitShow runs, because every Update*Show call
            // assigns one of them to a button image.
            _bgNormal = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(ChapterCourseMgr.SpriteAbPath,"period-bg-normal.png");
            _bgPress = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(ChapterCourseMgr.SpriteAbPath, "period-bg-select.png");
        }

        #region 对外接口

        /// <summary>
        /// Unselects all four groups first so a previous selection never stays highlighted, then
        /// selects the matching one. For example, InitShow(2) leaves primary, middle and other
        /// normal and gives seniorhigh the pressed background, the select icon, a size 28 title and
        /// the select colours. An index such as -1 or 4 falls to the default case and leaves all
        /// four unselected.
        /// </summary>
        public void InitShow(int currentSelectGroup)
        {
            UpdatePrimaryShow(false);
            UpdateMiddleShow(false);
            UpdateSeniorShow(false);
            UpdateOtherShow(false);
            switch (currentSelectGroup)
            {
                case 0:
                    UpdatePrimaryShow(true);
                    break;
                case 1:
                    UpdateMiddleShow(true);
                    break;
                case 2:
                    UpdateSeniorShow(true);
                    break;
                case 3:
                    UpdateOtherShow(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies one state to every part of the primary group: background sprite, visible icon,
        /// and the size and colour of the title and info. The two icons are toggled as a pair, so
        /// exactly one is active. The middle, senior and other methods repeat this for their own
        /// fields.
        /// </summary>
        private void UpdatePrimaryShow(bool isSelect)
        {
            _primaryBtn.image.sprite = isSelect ? _bgPress : _bgNormal;
            _primaryIconNormal.gameObject.SetActive(!isSelect);
            _primaryIconSelect.gameObject.SetActive(isSelect);
            _primaryTitle.fontSize = isSelect ? TitleSelectSize : TitleNormalSize;
            _primaryTitle.color = isSelect ? _titleSelectColor : _titleNormalColor;

            _primaryInfo.fontSize = isSelect ? InfoSelectSize : InfoNormalSize;
            _primaryInfo.color = isSelect ? _inofSelectColor : _infoNormalColor;
        }

        private void UpdateMiddleShow(bool isSelect)
        {
            _middleBtn.image.sprite = isSelect ? _bgPress : _bgNormal;
            _middleIconNormal.gameObject.SetActive(!isSelect);
            _middleIconSelect.gameObject.SetActive(isSelect);
            _middleTitle.fontSize = isSelect ? TitleSelectSize : TitleNormalSize;
            _middleTitle.color = isSelect ?_titleSelectColor : _titleNormalColor;

            _middleInfo.fontSize = isSelect ? InfoSelectSize : InfoNormalSize;
            _middleInfo.color = isSelect ? _inofSelectColor : _infoNormalColor;
        }

        private void UpdateSeniorShow(bool isSelect)
        {
            _seniorBtn.image.sprite = isSelect ? _bgPress : _bgNormal;
            _seniorIconNormal.gameObject.SetActive(!isSelect);
            _seniorIconSelect.gameObject.SetActive(isSelect);
            _seniorTitle.fontSize = isSelect ? TitleSelectSize : TitleNormalSize;
            _seniorTitle.color = isSelect ? _titleSelectColor : _titleNormalColor;

            _seniorInfo.fontSize = isSelect ? InfoSelectSize : InfoNormalSize;
            _seniorInfo.color = isSelect ? _inofSelectColor : _infoNormalColor;
        }

        private void UpdateOtherShow(bool isSelect)
        {
            _otherBtn.image.sprite = isSelect ? _bgPress : _bgNormal;
            _otherIconNormal.gameObject.SetActive(!isSelect);
            _otherIconSelect.gameObject.SetActive(isSelect);
            _otherTitle.fontSize = isSelect ? TitleSelectSize : TitleNormalSize;
            _otherTitle.color = isSelect ? _titleSelectColor : _titleNormalColor;

            _otherInfo.fontSize = isSelect ? InfoSelectSize : InfoNormalSize;
            _otherInfo.color = isSelect ? _inofSelectColor : _infoNormalColor;
        }

        /// <summary>
        /// Each listener passes a fixed index (0 primary, 1 middle, 2 senior, 3 other), the same
        /// numbering InitShow uses. AddListener adds rather than replaces, so calling this twice
        /// makes each click invoke the callback twice. A null callback makes a click do nothing.
        /// </summary>
        public void RegisterAction(Action<int> periodClick)
        {
            _primaryBtn.onClick.AddListener(()=>
            {
                periodClick?.Invoke(0);
            });

            _middleBtn.onClick.AddListener(() =>
            {
                periodClick?.Invoke(1);
            });

            _seniorBtn.onClick.AddListener(() =>
            {
                periodClick?.Invoke(2);
            });

            _otherBtn.onClick.AddListener(() =>
            {
                periodClick?.Invoke(3);
            });
        }

        #endregion 对外接口
    }
}
