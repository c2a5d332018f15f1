/*
 * A modal notice window loaded from its asset bundle path. On Start it moves to the top of its
 * siblings and, if close was set before Start ran, closes itself through UIManager after two
 * seconds. RegisterModal and UnregisterModal do nothing.
 */
using GalroRo;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/pageaninetworkoffline.ab")]
    public class PageAniNetworkOffline : DlgFocusable, IModal
    {
        /// <summary>
        /// 是否要关闭窗口
        /// </summary>
        public bool close = false;
        protected override void Start()
        {
            base.Start();
            // The last sibling is drawn over the others in a UGUI canvas.
            transform.SetAsLastSibling();
            if (close)
            {
                StartCoroutine(CloseThisWindows());
            }
        }
        IEnumerator CloseThisWindows()
        {
            yield return new WaitForSeconds(2f);
            UIManager.Instance.Close(this);

        }

        public void RegisterModal()
        {
        }

        public void UnregisterModal()
        {
        }
    }
}
