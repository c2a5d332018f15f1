/*
 * Hosts the browser panel screen. OnEnter attaches a UINdrBrowserPanel to this object unless one
 * is already present, and wires BtnReturn, found anywhere under the dialog by FindDeepChild, to go
 * back to DlgMain. OnExit removes that listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/ndrbrowser.ab")]
    internal class DlgCefEditor : DlgModelBase
    {
        private UINdrBrowserPanel _imagePanel = null;

        private Button btnReturn;

        protected override void OnEnter()
        {
            base.OnEnter();
            _imagePanel = this.gameObject.GetComponent<UINdrBrowserPanel>();
            if (_imagePanel == null)
            {
                _imagePanel = this.gameObject.AddComponent<UINdrBrowserPanel>();
            }

            btnReturn = FindDeepChild(gameObject, "BtnReturn").GetComponent<Button>();

            if (btnReturn != null)
            {
                btnReturn.onClick.AddListener(OnBtnReturnClick);
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
            if (btnReturn != null)
            {
                btnReturn.onClick.RemoveListener(OnBtnReturnClick);
            }
        }

        /// <summary>
        /// 递归搜索所有 《子控件》
        /// 找到直接返回
        /// 找不都递归搜索
        /// </summary>
        public Transform FindDeepChild(GameObject _target, string _childName, bool includeInactive = true)
        {
            Transform resultTrs = null;
            // Transform.Find is tried first at the current level, so a direct child or a slash
            // path wins before any deeper search.
            resultTrs = _target.transform.Find(_childName);

            if (resultTrs == null)
            {
                //  遍历所有 《子控件》
                int childCount = _target.transform.childCount;

                for (int i = 0; i < childCount; ++i)
                {
                    var child = _target.transform.GetChild(i);

                    // includeInactive filters only the children of the first call; recursive calls
                    // pass true, so inactive objects deeper down are still searched.
                    if (!includeInactive && !child.gameObject.activeSelf) continue;

                    // The search is depth-first in child order: the first match in the earliest
                    // subtree is returned, or null if there is none.
                    resultTrs = FindDeepChild(child.gameObject, _childName, true);
                    if (resultTrs != null)
                        return resultTrs;
                }
            }

            return resultTrs;
        }

        private void OnBtnReturnClick() 
        {
            UIManager.Instance.Open<DlgMain>();
            UIManager.Instance.Close(this);
        }
    }
}
