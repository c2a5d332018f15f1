/*
 * Runs the first-frame read. A still-running FFmpegGetFirstFrameThread only receives the new seek
 * values through Seek; otherwise a fresh thread is created with them and started.
 */
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Exceptions;
using SmashPlayer.Src.Core.FFmpeg;

namespace SmashPlayer.Src.Core.Task
{
	internal class GetFirstFrameTask : DecodingTask
	{
	    public GetFirstFrameTask(string id, IDecoder decoder, IDataBus dataBus)
	        : base(id, decoder, dataBus)
	    {
	    }

	    public override void Run()
	    {
	        if (IsRunning())
	        {
	            decodeThread.Seek(seekID, seekTimeMs);
	        }
	        else
	        {
	            decodeThread = new FFmpegGetFirstFrameThread(id, dataBus, decoder, seekID, seekTimeMs);
	            decodeThread.Run();
	        }
	    }
	}
}
