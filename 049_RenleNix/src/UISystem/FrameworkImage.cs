/*
 * Subclass of Unity's Image that adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleNix.UISystem
{
    /// <summary>
    /// 1、3d-ui使用需要使用该脚本的image。
    /// </summary>
    public class FrameworkImage : Image
    {
        public FrameworkImage()
        {

        }
    }
}
