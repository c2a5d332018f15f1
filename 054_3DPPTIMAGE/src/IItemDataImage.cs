/*
 * Contract for the data behind one image item: its frame id and size, its dimensions, its local
 * transform as three vectors, its transparency and an attached hyperlink, each readable and
 * writable.
 */
using PriviZo.Hyperlink;
using UnityEngine;

namespace _3DPPT_IMAGE
{
    /// <summary>
    /// ===========Image数据接口
    /// </summary>
    public interface IItemDataImage
    {
        string Frameid { get; set; }
        float Framesize { get; set; }
        float Width { get; set; }
        float Height { get; set; }
        Vector3 LocalPosition { get; set; }
        Vector3 LocalRotation { get; set; }
        Vector3 LocalScale { get; set; }
        float ImageTransparency { get; set; }

        IHyperlinkData Hyperlink { get; set; }
    }
}
