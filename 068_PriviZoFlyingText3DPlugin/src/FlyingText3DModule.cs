using EffectBackGround;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using Tomato.Modularity;

namespace PriviZo.FlyingText3DPlugin
{
    /// <summary>
    /// A text's effect background (096): once a text is built (a new one, or one read from a file) and after each
    /// of its updates, the background its data names
    /// (effectBackTypeEnum, set by the editor's text background dialog) is built under the text's root,
    /// as the dynamic number plugin does for numbers; kept in the text's effectBackItem. The size and padding fitted
    /// around the text are written back to it (as the dialog's clear does).
    /// </summary>
    [Module(ModuleName = "FlyingText3DPlugin", OnDemand = false)]
    class FlyingText3DModule : IModule
    {
        public void Initialize(object parameter)
        {
            ItemText.onEndCreate += OnBuilt;
            ItemText.onEndUpdate += OnBuilt;
        }

        private static void OnBuilt(ItemText text)
        {
            var effectBackItem = text.effectBackItem as EffectBackItem;
            var targetTypeEnum = (EffectBackTypeEnum)text.effectBackTypeEnum;
            if (effectBackItem == null)
            {
                if (targetTypeEnum == EffectBackTypeEnum.None)
                {
                    return;
                }
                effectBackItem = new EffectBackItem();
                text.effectBackItem = effectBackItem;
            }
            TextInfo textInfo = TextInfo.ParseTextInfo(text);
            if (effectBackItem.currentEffectBackTypeEnum != targetTypeEnum || effectBackItem.CurrentEffectBack == null)
            {
                effectBackItem.ChangeStyle(targetTypeEnum, effectBackItem, ref textInfo, text.Root, null);
            }
            else
            {
                effectBackItem.CurrentEffectBack.UpdateBack(targetTypeEnum, effectBackItem, ref textInfo, text.Root);
            }
            text.SetTextInfo(textInfo);
        }
    }
}
