/*
 * Worker that calls decoder.Load on its own thread, and on failure calls UnLoad and logs the
 * error. Either way OnLoadFinished is posted to the Unity thread with a LoadMediaException holding
 * roundID and the caught error, which is null on success.
 */
using ND3DPPTCommon;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Exceptions;
using System;
namespace SmashPlayer.Src.Core.Threading
{
	public class LoadMediaThread : BaseThread
    {
        private IDecoder decoder;
		private string filePath;
		private int roundID;
		public LoadMediaThread(string id,IDecoder decoder,string filePath,int roundID) : base(id)
        {
            this.decoder = decoder;
            this.filePath = filePath;
			this.roundID = roundID;
        }

        protected override void Main()
        {
			Exception ex = null;
			try
			{
				decoder.Load(filePath);
			}
			catch (Exception e)
			{
				decoder.UnLoad();
				ex = e;
				UnityEngine.Debug.LogError(ex + "," + e.StackTrace);
			}
			finally
			{
				Loom.PostToUnity(decoder.OnLoadFinished, new LoadMediaException(roundID, ex), true);
			}

        }
    }
}
