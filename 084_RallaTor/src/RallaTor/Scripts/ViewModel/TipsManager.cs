/*
 * Shows one shared tooltip for the login UI. The tip object is created lazily from a Resources
 * prefab under the parent passed in the first call, then reused, so parents passed later are
 * ignored. One ShowTips overload places the tip at a given position. The other starts a
 * TaskManager task that moves the tip with the mouse every frame until HiddenTips clears _isShown
 * and stops the task.
 */
using RallaTor.Scripts.Core;
using static TaskManager;
using UnityEngine;
using RallaTor.Scripts.View;
using UnityEngine.UI;


namespace RallaTor.Scripts.ViewModel
{
    public class TipsManager
    {
        /// <summary>
        /// A single static instance serves every caller.
        /// </summary>
        private static TipView _tip;
        private static TaskState _tipTask;
        private static bool _isShown;

        private static void CreateTipGo(Transform parent)
        {
            if (_tip == null)
            {
                var path = LoginConst.LoginResPath + "Tip";
                var tipPrefab = Resources.Load<GameObject>(path);
                if (tipPrefab != null)
                {
                    var go = GameObject.Instantiate(tipPrefab, parent);
                    _tip = go.GetComponent<TipView>();
                    if (!_tip)
                    {
                        _tip = go.AddComponent<TipView>();
                    }
                }
            }
        }
        public static void ShowTips(string str, Vector3 pos, Transform parent, float time = 0)
        {
            CreateTipGo(parent);
            
            if (_tip)
            {
                _tip.gameObject.SetActive(true);
                _tip.GetComponent<RectTransform>().anchoredPosition3D = pos;
                _tip.SetTip(str);
            }
        }
        /// <summary>
        /// The do-while runs at least one frame. Example: at scale 0.5 with the mouse at (400,300),
        /// the offset gives (400,270) and the division gives (800,540).
        /// </summary>
        static  System.Collections.IEnumerator ShowTips()
        {
            do
            {
                var pos = Input.mousePosition + Vector3.down*30;
                var rect= _tip.GetComponent<RectTransform>();
                rect.anchoredPosition3D =pos/ rect.lossyScale.x ;
                yield return null;
            } while (_isShown);
        }
        /// <summary>
        /// 更加鼠标位置显示提示信息
        /// </summary>
        /// <param name="str">文本信息</param>
        /// <param name="parent">父节点</param>
        public static void ShowTips(string str,  Transform parent, float time = 0)
        {
            // An empty string returns before _isShown is set or the tip object is created.
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            _isShown = true;
            CreateTipGo(parent);
            if (_tip)
            {
                _tip.gameObject.SetActive(true);
                _tip.SetTip(str);
                _tipTask = TaskManager.CreateTask(ShowTips());
                _tipTask.Start();
            }
        }
        /// <summary>
        /// 隐藏提示
        /// </summary>
        public static void HiddenTips()
        {
            if (_tip)
            {
                _tip.gameObject.SetActive(false);
            }
            _isShown = false;
            // Uses the null-conditional operator because no task exists before the first
            // mouse-following ShowTips call.
            _tipTask?.Stop();
        }
    }
}
