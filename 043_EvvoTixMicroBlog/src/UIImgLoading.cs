/*
 * Spins a child named LoadingCircle as a loading indicator. EnableLoading shows it, and each
 * FixedUpdate turns it 30 degrees clockwise once 0.1 seconds have built up. DisableLoading hides
 * it and resets its rotation. It is also forced off on every tick while the device reports no
 * internet reachability.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace EvvoTix.MicroBlog
{
    /// <summary>
    /// 动态图片加载器。将该组件其附着在此游戏对象上，可以动态模拟图片加载器。
    /// </summary>
    public class UIImgLoading : MonoBehaviour
    {
        private float _loadingTime = 0.1f;
        private float _loadingTimer = 0;
        private GameObject _loadingImg;
        private bool _isLoading;  // * 正在加载标志位

        private void Awake()
        {
            // The lookup result is dereferenced, so Awake throws if no LoadingCircle child exists.
            _loadingImg = UIUtility.FindDeepChild(gameObject, "LoadingCircle").gameObject;
            DisableLoading();
        }

        private void FixedUpdate()
        {
            LoadingCircle();
        }
        public void DisableLoading()
        {
            if (_loadingImg != null)
            {
                _loadingImg.transform.localRotation = Quaternion.identity;
                _isLoading = false;
                _loadingImg.SetActive(false);
            }
        }
        public void EnableLoading()
        {
            if (_loadingImg != null)
            {
                _isLoading = true;
                _loadingImg.SetActive(true);
            }
        }
        private void LoadingCircle()
        {
            // * 状态设置
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // * 网络都不通的情况下，不需要显示
                DisableLoading();
            }
            // * 显示设置
            if (_isLoading && _loadingImg != null && _loadingImg.activeSelf)
            {
                // Inside FixedUpdate, Time.deltaTime is the fixed step. With a 0.02-second step,
                // the circle turns about once every five or six calls.
                if (_loadingTimer >= _loadingTime)
                {
                    _loadingImg.transform.eulerAngles += new Vector3(0, 0, -30);
                    _loadingTimer = 0;
                }
                _loadingTimer += Time.deltaTime;
            }
        }
    }
}
