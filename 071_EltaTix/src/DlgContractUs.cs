/*
 * Builds a contact dialog that shows a WeChat QR code image and a list of QQ groups, all read from
 * StreamingAssets/ThirdPlugins/ContractUs/ContractUs.json. OnEnter does all the work: it finds UI
 * nodes by name, deserializes the JSON into ContractUsData and loads the WeChat texture. It then
 * clones one row per QQ group from two template objects and destroys the templates. Clicking an
 * open group loads its code and swaps QqPanel1 for QqPanel2, and the back button or turning the QQ
 * toggle off swaps them back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgcontractus.ab")]
    public class DlgContractUs : DlgModelBase
    {
        private Button _btnClose;

        private Toggle _toggleWeixin;
        private Toggle _toggleQQ;

        private RawImage _codeWeixin;

        private Transform _qqPanel1;
        private GameObject _qqQunElement;//QQ群切换按钮模板
        private GameObject _qqQunElementFull;
        private Transform _qqQunGroup;//QQ群切换按钮布局节点

        private Transform _qqPanel2;

        private RawImage _codeQq;
        private Button _btnBack;

        protected override void OnEnter()
        {
            Transform main = transform.Find("Panel")?.GetComponent<Transform>();
            main.AddComponent<UIMiddleCenterAdapter>();

            _toggleWeixin = transform.FindDeepChildComponent<Toggle>("WeixinToggle");
            _toggleQQ = transform.FindDeepChildComponent<Toggle>("QQToggle");

            _btnClose = transform.FindDeepChildComponent<Button>("BtnClose");

            _qqPanel1 = transform.FindDeepChild("QqPanel1");
            _qqPanel2 = transform.FindDeepChild("QqPanel2");

            _codeWeixin = transform.FindDeepChildComponent<RawImage>("CodeWeixin");
            _codeQq = _qqPanel2.FindDeepChildComponent<RawImage>("CodeQq");

            _qqQunGroup = _qqPanel1.FindDeepChild("QqQunGroup");
            _qqQunElement = _qqQunGroup.FindDeepChild("QqQunElement").gameObject;
            _qqQunElementFull = _qqQunGroup.FindDeepChild("QqQunElementFull").gameObject;
            _btnBack = _qqPanel2.FindDeepChildComponent<Button>("BtnBack");

            // The leading "/" is required because ReadJson appends this path directly to the
            // StreamingAssets path.
            ContractUsData contractUsData = DataUtil.ReadJson<ContractUsData>("/ThirdPlugins/ContractUs/ContractUs.json");
            Texture weixinTexture = DataUtil.LoadTexture(contractUsData.weixin.codePath);
            _codeWeixin.texture = weixinTexture;

            // 生成QQ按钮和二维码
            foreach (ContractUsData.QQData qq in contractUsData.qqs)
            {
                GameObject oneQq = null;
                if (qq.number != "")
                {
                    if (!qq.isfull)
                    {
                        oneQq = Instantiate(_qqQunElement, _qqQunGroup);
                        Button[] buttons = oneQq.GetComponentsInChildren<Button>();
                        foreach (var btn in buttons)
                        {
                            // Every Button in the clone gets the same handler, and the QR texture
                            // is loaded only when clicked. Since C# 5 a foreach variable is fresh
                            // per iteration, so each handler uses its own group's codePath.
                            btn.onClick.AddListener(() =>
                            {
                                // 加载二维码图片
                                Texture codeQqTexture = DataUtil.LoadTexture(qq.codePath);
                                _codeQq.texture = codeQqTexture;

                                _qqPanel1.gameObject.SetActive(false);
                                _qqPanel2.gameObject.SetActive(true);
                            });
                        }
                    }
                    else
                    {
                        oneQq = Instantiate(_qqQunElementFull, _qqQunGroup);
                    }
                    // Example: index 2 with number "12345" gives "2群：12345". A full group gets
                    // this label but no click handler.
                    oneQq.transform.FindDeepChildComponent<Text>("Lable").text = qq.index + "群：" + qq.number;
                }
                else
                {
                    // An empty number marks a group not yet open. It uses the full template, shows
                    // only the index with "群（未开放）", and clears the second Text, so that template
                    // must contain at least two Text components.
                    oneQq = Instantiate(_qqQunElementFull, _qqQunGroup);
                    Text[] buttonTexts = oneQq.GetComponentsInChildren<Text>();
                    buttonTexts[0].text = qq.index + "群（未开放）";
                    buttonTexts[1].text = string.Empty;
                }
            }
            // The templates are destroyed after cloning so only the generated rows stay in the
            // group. Destroy is deferred to the end of the frame.
            Destroy(_qqQunElement);
            Destroy(_qqQunElementFull);

            // 未选中 提示显示暗线
            Transform weixinUnCheckedTip = _toggleWeixin.transform.Find("UnCheckedTip");
            Transform qqUnCheckedTip = _toggleQQ.transform.Find("UnCheckedTip");
            _toggleWeixin.onValueChanged.AddListener((bool isOn) => { weixinUnCheckedTip.gameObject.SetActive(!isOn); });
            _toggleQQ.onValueChanged.AddListener((bool isOn) =>
            {
                qqUnCheckedTip.gameObject.SetActive(!isOn);
                if (!isOn)
                {
                    // Invoking the back button runs the listener added further down. That listener
                    // is in place before any toggle change, because OnEnter finishes first.
                    _btnBack.onClick.Invoke();
                }
            });

            _btnClose.onClick.AddListener(() => { UIManager.Instance.Close(this); });

            _btnBack.onClick.AddListener(() =>
            {
                _qqPanel1.gameObject.SetActive(true);
                _qqPanel2.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// JsonUtility needs [Serializable] on each nested class and public fields whose names match
    /// the JSON keys, giving the shape
    /// {"weixin":{"codePath":...},"qqs":[{"index":...,"number":...,"isfull":...,"qqUrl":...,"codePath":...}]}.
    /// </summary>
    [Serializable]
    public class ContractUsData
    {
        [Serializable]
        public class WeixinData
        {
            public string codePath;//微信公众号二维码
        }
        [Serializable]
        public class QQData
        {
            public int index;//QQ群编号，如一群、二群
            public string number;//QQ群的号码  例如：111111111  空字符串==未开放
            public bool isfull;//群人数是否已满
            public string qqUrl;//QQ分享地址  链接直接是二维码
            public string codePath;//QQ分享二维码
        }


        public ContractUsData.WeixinData weixin;
        public List<ContractUsData.QQData> qqs;
    }
}
