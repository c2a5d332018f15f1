/*
 * Message alert dialog with a title, a message, a confirm button and a collapsible detail list.
 * OnEnter finds the buttons, wires confirm to close the dialog, and wires the two detail buttons
 * to show or hide the list while swapping which button is visible. SetContent fills the texts,
 * stores a close callback and adds one detail row per string; it uses _detailPanel, so it must
 * follow OnEnter. OnExit runs the stored callback after the base cleanup.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmsgalert.ab")]
    public class DlgMsgAlert : DlgAlertBase
    {
        private Button _checkBtn;
        private Button _showDetailBtn;
        private Button _hideDetailBtn;

        private DetailPanel _detailPanel;
        /// <summary>
        /// Set through SetContent and run once from OnExit, after the base cleanup.
        /// </summary>
        private Action _onClose;

        protected override void OnEnter()
        {
            base.OnEnter();
            _checkBtn = transform.FindDeepChildComponent<Button>("CheckButton");
            _showDetailBtn = transform.FindDeepChildComponent<Button>("ShowDetailBtn");
            _hideDetailBtn = transform.FindDeepChildComponent<Button>("HideDetailBtn");
            
            _checkBtn.onClick.AddListener(() => { CloseSelf(); });

            _showDetailBtn.onClick.AddListener(() =>
            {
                _detailPanel.OnEnter();
                _showDetailBtn.gameObject.SetActive(false);
                _hideDetailBtn.gameObject.SetActive(true);
            });
            _hideDetailBtn.onClick.AddListener(() =>
            {
                _detailPanel.OnExit();
                _showDetailBtn.gameObject.SetActive(true);
                _hideDetailBtn.gameObject.SetActive(false);
            });

            // The panel is built after the listeners are added; this works because the lambdas
            // read _detailPanel only when clicked.
            _detailPanel = new DetailPanel(gameObject);
        }

        protected override void OnExit()
        {
            base.OnExit();
            if (_onClose != null)
                _onClose();
        }

        private void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Calling this again replaces the texts and the callback but appends further detail rows,
        /// since existing rows are not removed.
        /// </summary>
        public void SetContent(List<string> textList = null, Action onClose = null, string title = "提示",
            string content = "文件不符合要求")
        {
            transform.FindDeepChildComponent<Text>("Title").text = title;
            transform.FindDeepChildComponent<Text>("MessageWarn").text = content;
            _onClose = onClose;
            _detailPanel.GenerateInfoItemList(textList);
        }

        private class DetailPanel
        {
            private GameObject _dmaObj;
            private GameObject _selfObj;
            private GameObject _infoItem;

            public DetailPanel(GameObject dmaObj)
            {
                _dmaObj = dmaObj;
                // _dmaObj is the dialog root; the list panel and its row template are found under
                // it by name.
                _selfObj = dmaObj.transform.FindDeepChild("InfoListPanel").gameObject;
                _infoItem = _selfObj.transform.FindDeepChild("InfoItem").gameObject;
            }

            public void OnEnter()
            {
                _selfObj.SetActive(true);
            }

            public void OnExit()
            {
                _selfObj.SetActive(false);
            }

            public void GenerateInfoItemList(List<string> strList)
            {
                Transform contentTransform = _selfObj.transform.FindDeepChild("Content");
                if (strList != null)
                {
                    foreach (string str in strList)
                    {
                        // Rows are cloned while the template is still active, so they show; the
                        // template is hidden only after the loop, and only when a list was given.
                        GameObject itemObj = Object.Instantiate(_infoItem);
                        itemObj.transform.SetParent(contentTransform, false);
                        itemObj.transform.Find("Text").GetComponent<Text>().text = str;
                    }
                    _infoItem.SetActive(false);
                }
            }
        }
    }
}
