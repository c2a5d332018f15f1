/*
 * Drives a hover-based tool menu: hovering the single button shrinks it away and grows one tool
 * panel in, and leaving that panel shrinks it and grows the button back. Awake registers the
 * static Instance and caches each child of m_toolPanel as a hidden panel keyed by TOOLPANEL. Every
 * transition is a coroutine that changes localScale by 0.005 per frame on all axes and chains into
 * the next step when done: HideBtnEffect ends by calling OpenPanel, and HidePanelEffect ends by
 * calling ShowBtn. m_curToolPanel is set on opening and tells both panel coroutines which panel to
 * animate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace CYBEVIO.VLPaint
{
    public class VLPaintTool : MonoBehaviour 
    {
        /// <summary>
        ///     屏幕左右边的类型
        /// </summary>
        public enum TOOLPANEL
        {
            /// <summary>
            /// Default value of m_curToolPanel and never a cache key, since InitPanel numbers
            /// children from First.
            /// </summary>
            Zero,
            First,
            Second,
            Third,
            Fourth
        }

        public event Action OnShowPanel;

        /// <summary>
        /// Assigned in Awake, so it refers to whichever instance woke last.
        /// </summary>
        public static VLPaintTool Instance;
        //按钮
        public GameObject m_toolButton;
        //工具界面
        public GameObject m_toolPanel;
        //当前面板
        public Transform m_curPanel;

        //最小Scale
        float minScale = 0.01f;
        //最大Scale
        float maxScale = 1f;
        //左右界面缓存
        Dictionary<TOOLPANEL, Transform> toolPanel = new Dictionary<TOOLPANEL, Transform>();

        //当前面板类型
        TOOLPANEL m_curToolPanel;

        /// <summary>
        /// Set while a button coroutine runs; ShowBtn and HideBtn start nothing while it is true,
        /// so hovers during a button animation are dropped. The panel coroutines neither set nor
        /// check it.
        /// </summary>
        bool isSwitching = false;

        private void Awake()
        {
            Instance = this;
            InitPanel();
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        void InitPanel()
        {
            // Starts at 1 so the first child maps to First and the fourth to Fourth; a fifth child
            // would get the unnamed value 5.
            int i = 1;
            if (m_toolPanel == null)
            {
                Debug.LogWarning("Object cannot be null");
                return;
            }

            foreach (Transform child in m_toolPanel.transform)
            {
                toolPanel.Add((TOOLPANEL)i, child);
                child.gameObject.SetActive(false);
                i++;
            }
        }


        public void SetCurPanel(TOOLPANEL panel)
        {
            m_curToolPanel = panel;
        }

        public void SetCurPanel(GameObject panel)
        {
            m_curPanel = panel.transform;
        }

        /// <summary>
        /// panelType is cast unchecked; if it matches no cached key, ShowPanelEffect does nothing.
        /// </summary>
        void OpenPanel(int panelType)
        {
            SetCurPanel((TOOLPANEL)panelType);
            StartCoroutine(ShowPanelEffect());
        }

        void ClosePanel()
        {
            StartCoroutine(HidePanelEffect());
        }
        public void OnPanelOver()
        {
        }

        public void OnPanelOut()
        {
            ClosePanel();
        }


        public void OnPanelPressDown()
        {
           
        }

        public void OnPanelPressUp()
        {
        }


        /// <summary>
        /// 鼠标悬停
        /// </summary>
        public void OnBtnOver(int panelType)
        {
            // Hovering starts the open chain: the button shrinks, then the panel for panelType
            // grows.
            HideBtn(panelType);
        }
        /// <summary>
        /// 鼠标移出
        /// </summary>
        public void OnBtnOut(int panelType)
        {

        }

        /// <summary>
        /// 按下
        /// </summary>
        public void OnBtnPressDown(int panelType)
        {

        }

        /// <summary>
        /// 按下抬起
        /// </summary>
        public void OnBtnPressUp(int panelType)
        {
        }

        void ShowBtn()
        {
            if (!isSwitching)
            {
                if (m_toolButton == null)
                {
                    Debug.LogWarning("Object cannot be null");
                    return;
                }
                m_toolButton.SetActive(true);
                StartCoroutine(ShowBtnEffect());
            }
        }

        void HideBtn(int panelType)
        {
            if (!isSwitching)
            {
                StartCoroutine(HideBtnEffect(panelType) );
            }
        }

        IEnumerator HideBtnEffect(int panelType)
        {
            isSwitching = true;
            if (m_toolButton == null)
            {
                Debug.LogWarning("Object cannot be null");
                yield break;
            }
            
            Vector3 scale = m_toolButton.transform.localScale;
            do
            {
                // From scale 1 the loop runs while x is at least 0.01, so about 199 frames, ending
                // near 0.005.
                scale = new Vector3(scale.x - 0.005F, scale.y - 0.005F, scale.z - 0.005F);
                m_toolButton.transform.localScale = scale;
                yield return 1;
            }
            while ( scale.x >= minScale);
            // The flag is cleared before OpenPanel so a later ShowBtn can run.
            m_toolButton.SetActive(false);
            isSwitching = false;
            OpenPanel(panelType);
        }

        IEnumerator ShowBtnEffect()
        {
            isSwitching = true;
            if (m_toolButton == null)
            {
                Debug.LogWarning("Object cannot be null");
                yield break;
            }

            Vector3 scale = m_toolButton.transform.localScale;
            do
            {
                // From about 0.005 this runs while x is at most 1, so about 200 frames, ending
                // near 1.005.
                scale = new Vector3(scale.x + 0.005F, scale.y + 0.005F, scale.z + 0.005F);
                m_toolButton.transform.localScale = scale;
                yield return 1;
            }
            while (scale.x <= maxScale);
            isSwitching = false;
        }

        IEnumerator HidePanelEffect()
        {
            Transform panel;
            // If m_curToolPanel has no cached panel, nothing shrinks and ShowBtn is not called, so
            // the button stays hidden.
            if (toolPanel.TryGetValue(m_curToolPanel, out panel))
            {
                if (panel == null)
                {
                    Debug.LogWarning("Object cannot be null");
                    yield break;
                }
                
                Vector3 scale = panel.localScale;
                do
                {
                    scale = new Vector3(scale.x - 0.005F, scale.y - 0.005F, scale.z - 0.005F);
                    panel.localScale = scale;
                    yield return 1;
                }
                while (scale.x >= minScale);
                panel.gameObject.SetActive(false);
                // Does nothing if a button coroutine is still flagged as running.
                ShowBtn();
            }
        }

        IEnumerator ShowPanelEffect()
        {
            Transform panel;
            if (toolPanel.TryGetValue(m_curToolPanel, out panel))
            {
                if (panel == null)
                {
                    Debug.LogWarning("Object cannot be null");
                    yield break;
                }
                // Activated before growing so the panel is visible throughout the animation.
                panel.gameObject.SetActive(true);
                Vector3 scale = panel.localScale;
                do
                {
                    scale = new Vector3(scale.x + 0.005F, scale.y + 0.005F, scale.z + 0.005F);
                    panel.localScale = scale;
                    yield return 1;
                }
                while ( scale.x <= maxScale);
            }
        }
    }
}
