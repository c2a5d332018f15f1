/*
 * Runs media loading on its own LoadMediaThread. Run(filePath, roundID) stores the request, and
 * Run aborts any load still in progress before starting a new thread. Only the latest request
 * keeps running, and its roundID travels with the result.
 */
using System;

using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Threading;

namespace SmashPlayer.Src.Core.Task
{
	internal class LoadMediaTask : IDecoderTask
    {
        private IDecoder decoder { get; set; }
        private string id { get; set; }
		private string filePath { get; set; }
		private int roundID{ get; set; } 
        private LoadMediaThread loadThread;

		public LoadMediaTask(string id, IDecoder decoder)
		{
            if (string.IsNullOrEmpty(id))
			{
			    throw new ArgumentException("id IsNullOrEmpty.");
			}

		    if (decoder == null)
		    {
		        throw new ArgumentNullException("decoder");
		    }
            this.id = id;
            this.decoder = decoder;
        }

		public void Run(string filePath,int roundID)
		{
			this.filePath = filePath;
			this.roundID = roundID;
			Run ();
		}

		public void Run()
		{
			// Unlike the decoding tasks, a running load is replaced instead of redirected, since
			// the thread's file path is fixed when it is built.
			if(IsRunning())
			{
				Stop();
			}
			loadThread = new LoadMediaThread(id, decoder, filePath, roundID);
			loadThread.Run();
		}

		public bool IsRunning()
		{
		    return loadThread != null && loadThread.IsRunning();
		}

		public void Stop()
		{
			if(IsRunning())
			{
				loadThread.Abort();
				loadThread = null;
			}
		}
    }
}
