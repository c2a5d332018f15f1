/*
 * Shows a layout menu with one horizontal-distribution button, which plays the hide animation and
 * records a statistic when clicked. The container and the show and hide animations come from
 * DlgOpenAnimaiton. SetData positions the container and plays the show animation.
 */
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.UI;
using static SylaTec.ExtensionMethod;
using static SylaTec.MultiLanguageDef;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgwordcloudlayout.ab")]
    public sealed class DlgWordCloudLayout : DlgOpenAnimaiton
    {
        private Button btnHorizontal;
        protected override void OnEnter()
        {
            base.OnEnter();

            IsAutoClose = true;
            btnHorizontal = _containerRT.FindDeepChildComponent<Button>("Content/BtnHorizontal");
            btnHorizontal.onClick.AddListener(OnClickHorizontal);
            SetLanguage();
        }
        public void SetData(Vector2 anchorPosition)
        {
            // Calls that arrive while the hide animation is still playing are ignored, so the menu
            // is not moved or shown again partway through hiding.
            if (IsPlayingHideAnimation())
                return;

            // Coordinates are rounded to whole units; for example, (12.6, -3.4) becomes (13, -3).
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);
            _containerRT.anchoredPosition = anchorPosition;
            PlayShowAnimation();
        }

        private void OnClickHorizontal()
        {
            PlayHideAnimation();
            //埋点:插入->3D文本编辑菜单->改变文本布局:水平分布
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.
                    Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeTextLayout]);
        }

        protected override void SetLanguage()
        {
            btnHorizontal.GetComponentInChildren<Text>().text = WordCloud_Layout_HorizontalDistribution;
            // One localized string serves as both the button label and its hover tip.
            MouseHoverTip.AddMouseHoverTip(btnHorizontal.gameObject, WordCloud_Layout_HorizontalDistribution);
        }
    }
}
