/*
 * A dialog with no content of its own, opened through UIManager from the bundle named in its
 * attribute; destroying it also closes it there.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgempty.ab")]
    public class DlgEmpty : DlgBase
    {
        public static DlgEmpty Create()
        {
            return UIManager.Instance.Open<DlgEmpty>();
        }

        private void Awake()
        {
        }

        private void OnDestroy()
        {
            UIManager.Instance.Close(this);
        }
    }
}
