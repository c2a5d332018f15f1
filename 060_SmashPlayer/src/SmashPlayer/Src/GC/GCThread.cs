/*
 * A BaseThread named "GC_Test" whose Main body writes one debug log line.
 */
using System;

using UnityEngine;

using ND3DPPTCommon;
using SmashPlayer.Src.Pool;

namespace SmashPlayer.Src.GC{
	public class GCThread : BaseThread{

		public GCThread() : base("GC_Test"){}

		protected override void Main(){
			Debug.Log("xxxxxxxxxxxxxxxxxxx");
        }
	}
}
