/*
 * Selects which resource kind a replacement applies to; None is value 0 and therefore the enum's
 * default.
 */
using UnityEngine;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 资源替换器的替换目标类型，在options的指示下，这个替换器一定不会替换目标类型之外的资源文件
    /// 唯一一个支持多类型替换的是Shape类型，这个需要根据shape的种类决定
    /// </summary>
    public enum ResReplacerTarget
    {
        None,
        Image,
        Video,
        Audio,
        Text,
    }
}
