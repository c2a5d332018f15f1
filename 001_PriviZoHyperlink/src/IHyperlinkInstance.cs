/*
 * Implemented by an object that can carry a hyperlink. It reports whether one can be set and
 * stores, returns, copies or removes the hyperlink data.
 */
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public interface IHyperlinkInstance
    {
        //当前是否能超链接
        bool CanSetHyperlink { get; }
        //设置超链接数据
        void SetHyperlinkData(IHyperlinkData hyperlinkData);
        //获取超链接数据
        IHyperlinkData GetHyperlinkData();

        //获取超链接数据(复制)
        IHyperlinkCopyData GetCopyHyperlinkData();
        //删除超链接属性
        void DeleteHyperlink();
    }
}
