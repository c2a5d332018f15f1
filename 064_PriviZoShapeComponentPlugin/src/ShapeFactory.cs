/*
 * Builds 2D shape elements for the framework. It is registered as a singleton IElementFactory
 * under the key "ItemShape2D". It parses the JSON build parameter into ItemDataShape2D and wraps
 * that data in an ItemShape2D. It then creates the shape under the given parent and passes the
 * finished instance to the caller's callback.
 */
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.ShapeComponent;
using CalsaVoCommon;
using System;
using UnityEngine;
namespace PriviZo.ShapeComponentPlugin
{
    //这里的Key与3DPPT_FlowChart中的花括号里的内容KEY名一致是框架的设计，照着做就行
    //这种设计是为了提供同一个插件中，不同Param的Factory实例的解耦合
    [RegisterAttribute(Singleton = true,
        As = typeof(IElementFactory),
        Key = "ItemShape2D"/*封装的花括号内的Key名*/
        )]
    public class ShapeFactory : IElementFactory
    {
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            // Both arguments are checked before any parsing. An empty or null parameter or a null
            // parent throws ArgumentNullException.
            if (string.IsNullOrEmpty(buildParam))
            {
                throw new ArgumentNullException("buildParam");
            }
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            //通过json序列化方法转成特定的泛型类型
            ItemDataShape2D newDate = DataConvertUtility.ConvertJsonStringToInstance<ItemDataShape2D>(buildParam);

            ItemShape2D _itemShape2D;
            _itemShape2D = new ItemShape2D(newDate);
            _itemShape2D.Create(parent, () =>
            {
                // This runs inside the completion action handed to Create. A null callback is
                // skipped, and the shape is still created.
                callback?.Invoke(_itemShape2D);
            });
        }
    }
}
