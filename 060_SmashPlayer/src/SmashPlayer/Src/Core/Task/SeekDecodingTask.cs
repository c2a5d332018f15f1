/*
 * Same start-or-retarget pattern for FFmpegSeekDecodingThread. A running thread takes the new seek
 * through Seek and turns it into a fresh decode round; otherwise a new one is started.
 */
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Exceptions;
using SmashPlayer.Src.Core.FFmpeg;

namespace SmashPlayer.Src.Core.Task
{
	internal class SeekDecodingTask : DecodingTask
	{
	    public SeekDecodingTask(string id, IDecoder decoder, IDataBus dataBus)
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
	            decodeThread = new FFmpegSeekDecodingThread(id, dataBus, decoder, seekID, seekTimeMs);
	            decodeThread.Run();
	        }
	    }
	}
}
