/*
 * Shows a shape menu with one sphere button, which plays the hide animation and records a
 * statistic when clicked. It follows the layout menu's pattern: the container and animations come
 * from DlgOpenAnimaiton, and SetData places the container at a rounded position and plays the show
 * animation.
 */
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.UI;
using static SylaTec.ExtensionMethod;
using static SylaTec.MultiLanguageDef;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgwordcloudstyle.ab")]
    public sealed class DlgWordCloudStyle : DlgOpenAnimaiton
    {
        private Button btnSphere;
        private Text StyleText;
        protected override void OnEnter()
        {
            base.OnEnter();

            IsAutoClose = true;

            btnSphere = _containerRT.FindDeepChildComponent<Button>("Content/Item/BtnSphere");
            btnSphere.onClick.AddListener(OnClickSphere);

            // The label is a separate Text found under Content/Item rather than under the button,
            // so SetLanguage writes to it through this field.
            StyleText = _containerRT.FindDeepChildComponent<Text>("Content/Item/Text");
            SetLanguage();
        }
        public void SetData(Vector2 anchorPosition)
        {
            // Ignored while hiding, so a late call does not reposition or reshow a menu that is
            // closing.
            if (IsPlayingHideAnimation())
                return;

            // Rounds to whole units; for example, x = 40.7 becomes 41.
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);
            _containerRT.anchoredPosition = anchorPosition;
            PlayShowAnimation();
        }

        private void OnClickSphere()
        {
            PlayHideAnimation();
            //埋点:插入->3D文本编辑菜单->改变文本形状:球体
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.
                    Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeTextShape]);
        }

        protected override void SetLanguage()
        {
            this.StyleText.text = WordCloud_Shape_Sphere;
            MouseHoverTip.AddMouseHoverTip(btnSphere.gameObject, WordCloud_Shape_Sphere);
        }
    }
}
