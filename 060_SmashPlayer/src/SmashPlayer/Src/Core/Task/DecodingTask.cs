/*
 * Base for the decoding tasks: it checks and stores the id, decoder and data bus. Run(seekID,
 * seekTimeMs) records the seek before calling the virtual Run, which subclasses override to start
 * or retarget their decodeThread. Stop aborts a running thread and clears the reference.
 */
using System;

using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Exceptions;
using SmashPlayer.Src.Core.FFmpeg;

namespace SmashPlayer.Src.Core.Task
{
	internal class DecodingTask : IDecoderTask
	{
	    protected string id { get; set; }
        protected IDecoder decoder { get; set; }
        protected IDataBus dataBus { get; set; }

        protected FFmpegDecodingThread decodeThread;

        protected float seekTimeMs = -1;

        protected int seekID = -1;

	    public DecodingTask(string id, IDecoder decoder, IDataBus dataBus)
	    {
	        if (string.IsNullOrEmpty(id)) throw new ArgumentException("id IsNullOrEmpty.");
	        if (decoder == null) throw new ArgumentNullException("decoder");
	        if (dataBus == null) throw new ArgumentNullException("dataBus");

            this.id = id;
	        this.decoder = decoder;
	        this.dataBus = dataBus;
	    }

	    public void Run(int seekID, float seekTimeMs)
	    {
	        this.seekID = seekID;
	        this.seekTimeMs = seekTimeMs;

            Run();
	    }

	    public bool IsRunning()
		{
		    return decodeThread != null && decodeThread.IsRunning();
		}

		public void Stop()
		{
			// A thread that has already finished is not running, so it is left in place and the
			// next Run replaces it.
			if(IsRunning())
			{
				decodeThread.Abort();
				decodeThread = null;
			}
		}

		public virtual void Run()
		{
		}
	}
}
