/*
 * Adds a new text item with the prompt text to the current page of the current file: it builds the
 * data from the given TextInfo, places the item among the page's items, and optionally records the
 * addition through ArtificialOperationItem.
 */
using UnityEngine;
using PriviZo.PPTFile;
using PriviZo.DataProvider.BaseData;
using GalroRo;
using Autofac;
using EltaTix;
using SylaTec;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.FlyingText3D;

namespace EltaTix
{
	/// <summary>
	/// Registered with the dependency container as a single shared instance.
	/// </summary>
	[Autofac.RegisterAttribute(Singleton = true)]
    //插入文本
    internal sealed class InsertItemText
    {
        /// <summary>
        /// 插入默认文本
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        public ItemText InsertDefaultText(TextInfo textInfo, bool record = true)
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                // The caller's textInfo is changed: its text is replaced by the prompt before
                // being copied.
                textInfo.text = MultiLanguageDef.STR_INPUT_TIP;

                ItemDataText itemDataText = new ItemDataText();
                itemDataText.CopyFrom(textInfo);
                ItemText itemText = new ItemText(itemDataText);
                itemText.Data = itemDataText;
                FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemText);
                ItemHelper.AdaptionPosition(itemText, FileManager.Instance.CurrentFile.CurrentPage.ListItems);
                // When record is false the addition is not passed to ArtificialOperationItem.
                // Without a current file or page, nothing is added and null is returned.
                if (record)
                    DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemText);
                return itemText;
            }
            return null;
        }
    }
}
