/*
 * Holds a drawing board with its texture bytes from before and after a board switch, plus a
 * further byte array.
 */
using UnityEngine;

namespace CYBEVIO.VREditor.Paint
{
    public class VLGraffitiPaintData
    {
        public VLLogicToolKit.Paint.VLTextureDrawingBoard Board;
        /// <summary>
        /// 原切换前的数据
        /// </summary>
        public byte[] OldData;
        /// <summary>
        /// 画板切换后的数据
        /// </summary>
        public byte[] NewData;

        public byte[] Data;
    }
}
