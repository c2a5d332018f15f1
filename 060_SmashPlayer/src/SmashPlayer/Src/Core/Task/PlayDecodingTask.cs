/*
 * Drives playback decoding with FFmpegPlayDecodingThread. While one is running it is only given
 * the new seek; otherwise a new thread is built with the stored seek values and started.
 */
using SmashPlayer.Src.Core.FFmpeg;

using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Exceptions;

namespace SmashPlayer.Src.Core.Task
{
	internal class PlayDecodingTask : DecodingTask
	{
	    public PlayDecodingTask(string id, IDecoder decoder, IDataBus dataBus)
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
	            decodeThread = new FFmpegPlayDecodingThread(id, dataBus, decoder, seekID, seekTimeMs);
	            decodeThread.Run();
	        }
	    }
	}
}
