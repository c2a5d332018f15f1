/*
 * Video work site that reports init success only after a first frame has been decoded. It
 * registers itself as the decoder's first-frame dispatcher and runs the first-frame task when
 * loading succeeds with media enabled. OnGetFirstFrame then forwards the success and hands the
 * frame to onGetFirstFrame.
 */
using System;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Common;
using SmashPlayer.Src.Core.Task;
namespace SmashPlayer.Src.Core.Video
{
    public class VideoWorkSites : WorkSites, IDecoderGetFirstFrameEventDispatcher
    {
        public OnVoidHandler<VideoPacket> onGetFirstFrame;
        GetFirstFrameTask getFirstFrameTask;

        public VideoWorkSites(IDecoder decoder, DataBus dataBus, IDatabase database)
            : base(decoder, dataBus, database)
        {
            var videoDataBus = dataBus as VideoDataBus;
            // Any data bus that is not a VideoDataBus is rejected, even a non-null one.
            if (videoDataBus == null) throw new ArgumentNullException("videoDataBus");
            decoder.getFirstFrameEventDispatcher = this;
            getFirstFrameTask =new GetFirstFrameTask("getFirstFrameTask_"+workSitesID, decoder, dataBus);
          
        }

        /// <summary>
        /// Does not call the base handler; success is passed on from OnGetFirstFrame instead.
        /// </summary>
        public override void OnInitSuccess()
        {
            if (this.IsMediaEnable)
            {
                getFirstFrameTask.Run();

            }
        }
        bool _isMediaEnable = false;
        public override bool IsMediaEnable
        {
            get
            {
                return this._isMediaEnable;
            }
            set
            {
               
                this._isMediaEnable = value;
                if(getFirstFrameTask != null)
                {
                   
                    // Any change to IsMediaEnable, to true or to false, stops the first-frame
                    // task.
                    getFirstFrameTask.Stop();
                }
            }    
        }

        public override void Close()
        {
            getFirstFrameTask.Stop();
            base.Close();
        }
        public void OnGetFirstFrame(Packet packet)
        {
            //这段代码执行后说明是连接成功的，需要把解码出来的第一帧用来初始化视频的纹理格式信息
            if (!IsMediaEnable) return;
            // Reached only with media enabled. Success is raised before the frame is handed to
            // onGetFirstFrame.
            if (eventDispatcher != null)
                eventDispatcher.OnInitSuccess();
            VideoPacket videoPacket = packet as VideoPacket;
            if (videoPacket != null && onGetFirstFrame != null)
                onGetFirstFrame(videoPacket);
        }
    }
}
