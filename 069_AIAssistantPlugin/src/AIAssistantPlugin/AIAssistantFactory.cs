/*
 * Turns a JSON build string into an AI assistant element attached under a parent GameObject, and
 * hands the finished instance to the caller once creation completes. The registration attribute
 * exposes it as a singleton IElementFactory under a string key, so one instance serves every
 * request; it keeps no fields, so calls share no state.
 */
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using System;
using UnityEngine;
using PriviZo.DataProvider.DataConvert;
using Autofac;
using AIAssistantComponent;

namespace AIAssistantPlugin
{

    /// <summary>
    /// AIAssistant组件工厂类
    /// 负责创建和配置AIAssistant组件实例
    /// </summary>
    [RegisterAttribute(Singleton = true, As = typeof(IElementFactory), Key = "ItemAIAssistant")]
    public class AIAssistantFactory : IElementFactory
    {
        /// <summary>
        /// 创建AIAssistant组件实例
        /// </summary>
        /// <param name="buildParam">构建参数，包含AIAssistant的配置信息</param>
        /// <param name="parent">父级GameObject</param>
        /// <param name="callback">创建完成后的回调函数</param>
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            // An empty string is rejected here too, and is reported as an ArgumentNullException.
            if (string.IsNullOrEmpty(buildParam))
            {
                throw new System.ArgumentNullException("buildParam");
            }

            if (parent == null)
            {
                throw new System.ArgumentNullException("parent");
            }

            // 从JSON字符串中解析AIAssistant数据结构
            ItemDataAIAssistant itemAIAssistantData = DataConvertUtility.ConvertJsonStringToInstance<ItemDataAIAssistant>(buildParam);

            // 创建AIAssistant组件实例
            ItemAIAssistant itemAIAssistant = new ItemAIAssistant(itemAIAssistantData);
            // The caller's callback runs only inside the component's completion action, so it sees
            // a finished instance; a null callback is simply skipped.
            itemAIAssistant.Create(parent, () =>
            {
                callback?.Invoke(itemAIAssistant);
            });
        }
    }

}
