/*
 * Holds one decoded GIF frame: its index, a native pointer to the pixel data with pitch, width and
 * height, and its delay and load time. Release marks the frame as unused by setting Index to -1
 * and clearing the pointer, but it does not free the memory; Dispose does nothing.
 */
using System;
using UnityEngine;
using ND3DPPTCommon;
using UnityEngine.UI;

/**
 * gif 播放控件帧数据
 * */
namespace GifPlugin.FreeImage
{
    public class UniGifFrame : IDisposable
    {
        public int Index;

        public IntPtr frameData;
        public int Pitch;
        public int Height;
        public int Width;
        public float Delay;
        public float LoadTime;

        public UniGifFrame()
        {
        }

        /**
         * 初始化
         * */
        public UniGifFrame(int index, uint height, uint width, uint pitch, int delay, IntPtr dataPtr)
        {
            Index = index;
            // Each uint is cast to int, so a value above int.MaxValue wraps to a negative number.
            Pitch = (int)pitch;
            Width = (int)width;
            Height = (int)height;
            Delay = delay;
            frameData = dataPtr;
        }

        public void Release(){
            Index = -1;
            frameData = IntPtr.Zero;
        }

        public void Dispose()
        {
        }
    }
}
