/*
 * Renders one voice operation in the settings list as either a system entry or a custom entry.
 * Awake binds the controls, and InitData hides both containers before showing only the one that
 * matches operation.Type. Long command texts are cut to four characters by ContentSize, and
 * hovering shows the full text as a tip. Custom entries also show an edit and delete panel on
 * hover and report the operation's Guid to the owner's callbacks.
 */
using ND3DPPTCommon.Extension;
using EltaTix.VoiceControl.DataModel;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix.VoiceControl
{
    public class VoiceConfigOperationItem : MonoBehaviour
    {
        #region 绑定

        //操作项基础容器
        [TransformBind("", typeof(RectTransform))]
        private RectTransform _currentTrans;

        //系统命令类型容器
        [TransformBind("syetemtype", typeof(RectTransform))]
        private RectTransform _syetemTpeTrans;

        //系统命令类型文本
        [TransformBind("syetemtype/Text", typeof(Text))]
        private Text _syetemTypeText;

        //自定义类型容器
        [TransformBind("customtype", typeof(RectTransform))]
        private RectTransform _customTypeTrans;

        //自定义类型文本
        [TransformBind("customtype/Text", typeof(Text))]
        private Text _customTypeText;

        //自定义操作面板
        [TransformBind("customtype/operationpanel", typeof(RectTransform))]
        private RectTransform _customOperationPanel;

        //编辑按钮
        [TransformBind("customtype/operationpanel/editor", typeof(Button))]
        private Button _editorBtn;

        //删除按钮
        [TransformBind("customtype/operationpanel/del", typeof(Button))]
        private Button _delBtn;

        #endregion

        //文本长度 
        private const int _subTextLenght = 4;

        private void Awake()
        {
            // Binds the containers and buttons before InitData uses them.
            this.AutoSetField(transform);
        }

        //初始化数据
        public void InitData(VoiceControlOperation operation, System.Action<string> editClick,
            System.Action<string> deleteClick)
        {
            //隐藏所有文本进行赋值
            _syetemTpeTrans.gameObject.SetActive(false);
            // Both containers start hidden so that a reused item shows only the container for the
            // current type. A type that matches neither case leaves the item blank.
            _customTypeTrans.gameObject.SetActive(false);

            // Only System and Custom are handled here.
            switch (operation.Type)
            {
                //系统指令 
                case VoiceOperationType.System:
                    _syetemTpeTrans.gameObject.SetActive(true);
                    _syetemTypeText.text = operation.VoiceCommond;
                    //如果文本内容超出限定 则进行截取缩略显示 添加文本提示
                    ContentSize(_syetemTypeText, _subTextLenght);
                    // The hover handler is assigned with =, so it replaces any earlier onEnter on
                    // this object rather than stacking.
                    UIEventListen.Get(_syetemTpeTrans.gameObject).onEnter = (data) =>
                    {
                        // This uses the same threshold as ContentSize, so the tip appears only
                        // when the label was actually shortened.
                        if (operation.VoiceCommond.Length > _subTextLenght)
                        {
                            // The tip point is 2 world units below the custom container, converted
                            // to screen space with the UI camera.
                            Vector3 pos = _customTypeTrans.position + new Vector3(0, -2f, 0f);
                            Vector2 tipPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, pos);
                            //显示完整的指令文本
                            DlgTip.ShowTip(operation.VoiceCommond, 1f, tipPoint);
                        }
                    };
                    break;
                //自定义指令 
                case VoiceOperationType.Custom:
                    _customTypeTrans.gameObject.SetActive(true);
                    _customTypeText.text = operation.VoiceCommond;
                    //如果文本内容超出限定 则进行截取缩略显示 添加文本提示
                    ContentSize(_customTypeText, _subTextLenght);
                    // On hover the custom entry reveals its edit and delete panel, and it also
                    // shows the full text when the label was truncated.
                    UIEventListen.Get(_customTypeTrans.gameObject).onEnter = (data) =>
                    {
                        _customOperationPanel.gameObject.SetActive(true);
                        if (operation.VoiceCommond.Length > _subTextLenght)
                        {
                            Vector3 pos = _customTypeTrans.position + new Vector3(0, -2f, 0f);
                            Vector2 tipPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, pos);
                            //显示完整的指令文本
                            DlgTip.ShowTip(operation.VoiceCommond, 1f, tipPoint);
                        }
                    };

                    //移出时隐藏操作面板
                    UIEventListen.Get(_customTypeTrans.gameObject).onExit = (data) =>
                    {
                        // Leaving the entry hides the panel again, so the buttons are visible only
                        // while the pointer is over the entry.
                        _customOperationPanel.gameObject.SetActive(false);
                    };
                    //编辑按钮
                    _editorBtn.onClick.AddListener(() => { editClick?.Invoke(operation.Guid); });
                    //删除按钮
                    _delBtn.onClick.AddListener(() => { deleteClick?.Invoke(operation.Guid); });
                    // Both buttons pass the operation's Guid, so the owner acts on the entry by id
                    // rather than by its command text.
                    break;
            }
        }

        /// <summary>
        /// Shortens the label in place to limit characters followed by "...". For example, with
        /// limit 4, "请翻到下一页" becomes "请翻到下...".
        /// </summary>
        private void ContentSize(Text text, int limit)
        {
            string content = text.text;
            // Empty or null text is left as it is.
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            // Text of exactly limit characters or fewer is left untouched; only longer text is
            // cut.
            if (limit >= content.Length)
            {
                return;
            }

            string preText = content.Substring(0, limit);
            text.text = $"{preText}...";
        }
    }
}
