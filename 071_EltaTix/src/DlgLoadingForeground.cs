/*
 * Shows a modal loading dialog. OpenLoading closes any earlier instance, opens a new one through
 * UIManager and writes the message into its text label. While the dialog is active, FixedUpdate
 * turns the spinner child in fixed steps. RegisterModal and UnregisterModal hand the dialog to
 * ModalProxy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgloadingforeground.ab")]
    public class DlgLoadingForeground : DlgBase, IModal
    {
        private Text _content;
        private GameObject _loading;

        private int rot = 0;
        
        protected override void OnEnter()
        {
            // Null-conditional lookups leave these fields null if a child is missing, so
            // FixedUpdate and OpenLoading check them before use.
            _content = this.transform?.Find("Text")?.GetComponent<Text>();
            _loading = this.transform?.Find("Loading")?.gameObject;
        }
        protected override void OnExit()
        {
            base.OnExit();
        }

        private void FixedUpdate()
        {
            if (_loading != null)
            {
                rot++;
                // Counts fixed updates. On every fifth one the spinner steps 45 degrees about z,
                // so eight steps make a full turn.
                if (rot == 5)
                {
                    _loading.transform.eulerAngles -= Vector3.forward*45;
                    rot = 0;
                }
            }
        }

        private static DlgLoadingForeground _instance;
        public static void Close()
        {
            if (_instance != null)
            {
                UIManager.Instance.Close(_instance);
            }
        }
        public static DlgLoadingForeground OpenLoading(string str)
        {
            // Only one loading dialog is kept: the previous instance is closed before a new one
            // replaces the static reference.
            Close();
            _instance = UIManager.Instance.Open<DlgLoadingForeground>();
            if (_instance._content != null)
            {
                _instance._content.text = str;
            }
            return _instance;
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }

}
