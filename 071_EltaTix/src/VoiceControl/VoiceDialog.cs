/*
 * Builds a confirm and cancel dialog from a prefab. ShowDialog instantiates it under a parent,
 * resets its local scale and rotation, adds this component and calls Init. Init sets the title and
 * message and wires the three buttons: close and cancel both run the cancel callback, and confirm
 * runs the confirm callback. None of these handlers destroys the dialog itself, and Init reads the
 * fields that OnEnter binds.
 */
using System;
using ND3DPPTCommon.Extension;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.VoiceControl
{
    public class VoiceDialog : DlgModelBase
    {
        [TransformBindAttribute("bg/Title/Text", typeof(Text))]
        private Text _titleText;

        [TransformBindAttribute("bg/Title/closeBtn", typeof(Button))]
        private Button _closeBtn;

        [TransformBindAttribute("bg/Text", typeof(Text))]
        private Text _infoText;

        [TransformBindAttribute("bg/cancelBtn", typeof(Button))]
        private Button _cancelBtn;

        [TransformBindAttribute("bg/confimBtn", typeof(Button))]
        private Button _confimBtn;

        protected override void OnEnter()
        {
            base.OnEnter();
            //预制体根结点的Transform
            var pt = transform.Find("bg")?.GetComponent<Transform>();
            //添加UI自适应组件
            pt.AddComponent<UIMiddleCenterAdapter>();
            // Binds the five fields from the bg paths named in their attributes.
            this.AutoSetField(this.transform);
        }

        public void Init(string titleText, string infoText, Action confimAction, Action cancelAction)
        {
            _titleText.text = titleText;
            _infoText.text = infoText;
            _closeBtn.onClick.AddListener(()=> {
                cancelAction?.Invoke();
            });
            _cancelBtn.onClick.AddListener(() =>
            {
                cancelAction?.Invoke();
            });
            _confimBtn.onClick.AddListener(()=> {
                confimAction?.Invoke();
            });
        }

        public static GameObject ShowDialog(UnityEngine.Object original, Transform parent, string titleText, string infoText, Action confimAction, Action cancelAction)
        {
            GameObject dialog = Instantiate(original) as GameObject;
            if (dialog == null)
            {
                // Null when the original is not a GameObject, since the as cast then fails.
                return null;
            }
            // Passing false keeps the prefab's local transform values relative to the new parent
            // instead of preserving its world position.
            dialog.transform.SetParent(parent, false);
            dialog.transform.localScale = Vector3.one;
            dialog.transform.localRotation = Quaternion.identity;
            var dialogModel = dialog.AddComponent<VoiceDialog>();
            dialogModel.Init(titleText, infoText, confimAction, cancelAction);
            return dialog;
        }
    }

}
