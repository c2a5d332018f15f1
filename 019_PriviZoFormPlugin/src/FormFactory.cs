/*
 * Turns a JSON build parameter into form data, wraps that data in an ItemFormComp and builds it
 * under a parent GameObject. Once the build signals that it is done, the built component goes to
 * an optional callback.
 */
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using System;
using UnityEngine;
using ElementFactory = CalsaVoCommon.IElementFactory;

namespace PriviZo.FormPlugin
{
    /// <summary>
    /// 积木块工厂
    /// </summary>
    [Register(Singleton = true, As = typeof(ElementFactory), Key = "ItemFormComp")]
    public class FormFactory : ElementFactory
    {
        /// <summary>
        /// 创建积木块
        /// </summary>
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            // Null or empty input is rejected before any parsing.
            if (string.IsNullOrEmpty(buildParam))
                throw new ArgumentNullException("buildParam");

            if (parent == null)
                throw new ArgumentNullException("parent");

            var data = DataConvertUtility.ConvertJsonStringToInstance<Form.ItemDataForm>(buildParam);
            var ItemForm = new Form.ItemFormComp(data);
            // The callback gets the component only after Create invokes this completion action. A
            // null callback is skipped.
            ItemForm.Create(parent, () =>
            {
                if (callback != null)
                {
                    callback(ItemForm);
                }
            });
        }
    }
}
