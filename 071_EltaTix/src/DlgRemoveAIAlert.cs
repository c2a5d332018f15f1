/*
 * Confirmation dialog for removing the AI character from the current page: the remove button
 * deletes it and closes, while cancel and the close button only close.
 */
using AIAssistant;
using AIAssistantComponent;
using Autofac;
using GalroRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// AI助手移除数字人弹窗
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgremoveaialert.ab")]
    class DlgRemoveAIAlert : DlgBase
    {
        private Button _removeBtn; //移除按钮
        private Button _cancelBtn; //取消删除按钮
        private Button _closeBtn; //窗口关闭按钮

        protected override void OnEnter()
        {
            base.OnEnter();

            //移除按钮
            _removeBtn = TransformHelper.FindComponent<Button>(transform, "Bottom/Buttons/RemoveButton", OnRemoveButtonClick);

            //取消删除按钮
            _cancelBtn = TransformHelper.FindComponent<Button>(transform, "Bottom/Buttons/CancelButton", CloseSelf);

            //关闭按钮
            _closeBtn = TransformHelper.FindComponent<Button>(transform, "Top/CloseButton", CloseSelf);
        }

        private void OnRemoveButtonClick()
        {
            // Needs an open file, a current page and a current AI; otherwise the dialog simply
            // closes with nothing removed.
            if(FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if(AIManager.Instance.CurrentAI != null)
                {
                    // Order matters: the resolved ArtificialOperationItem handles the deletion
                    // first, FileManager then removes the item from the page, and CurrentAI is
                    // cleared last so later code sees no AI.
                    var artificialOperation = DependencyInjection.Container.Resolve<ArtificialOperationItem>();
                    artificialOperation.OnDeleteItems(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<PriviZo.DataProvider.BaseData.BaseInstance>() { AIManager.Instance.CurrentAI });
                    FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<PriviZo.DataProvider.BaseData.BaseInstance>() { AIManager.Instance.CurrentAI });
                    AIManager.Instance.CurrentAI = null;
                }
            }

            CloseSelf();
        }
    }
}
