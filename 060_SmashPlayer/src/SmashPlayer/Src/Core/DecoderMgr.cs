/*
 * Keeps the process-wide list of registered DataBus decoders and ties FFmpeg's global setup to it.
 * The first successful Register runs FFMPEGInit, and the DeRegister that empties the list runs
 * FFMPEGDeInit. Register returns false for a decoder already present and DeRegister returns false
 * for one that is absent, so duplicates never change the count.
 */
using SmashPlayer.Src.Core.Base;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using FFmpeg.AutoGen;

namespace SmashPlayer.Src.Core
{
	public class DecoderMgr : Singleton<DecoderMgr>
	{
		public List<DataBus> decoders = new List<DataBus> ();
		public DecoderMgr ()
		{
		}

		public bool Register(DataBus decoder)
		{
			if (!decoders.Contains(decoder))
			{
				//first one decoder register to dll initializee
				if (decoders.Count == 0)
				{
					FFMPEGInit();
				}

				decoders.Add(decoder);
				return true;
			}
			return false;
		}

		public bool DeRegister(DataBus decoder)
		{
			if (decoders.Contains(decoder))
			{
				decoders.Remove(decoder);

				//last one decoder dereg to dll deinitializee
				if (decoders.Count == 0)
				{
					FFMPEGDeInit();
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Appends the Unity Plugins folder to this process's PATH, registers FFmpeg's formats and
		/// codecs, starts its network layer, then sets up LogHelper.
		/// </summary>
		private void FFMPEGInit()
		{
			//env
			const string PATHVar = "PATH";
			string envPath = Environment.GetEnvironmentVariable(PATHVar, EnvironmentVariableTarget.Process);
			string pluginsPath = Application.dataPath + Path.DirectorySeparatorChar + "Plugins";
			// Skips the append when the folder is already on PATH, so repeated init cycles do not
			// keep lengthening it.
			if (envPath.Contains(pluginsPath) == false)
			{
				Environment.SetEnvironmentVariable(PATHVar, envPath + Path.PathSeparator + pluginsPath,
					EnvironmentVariableTarget.Process);
			}
			//ffmpeg
			ffmpeg.av_register_all();
			ffmpeg.avcodec_register_all();
			ffmpeg.avformat_network_init();
			//log
			string folder = string.Empty;
			// Editor runs log under a folder with an Editor suffix, kept apart from the built
			// player's folder.
			if (Application.isEditor)
			{
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName + "Editor");
			}
			else
			{
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName);
			}
			string logFoler = Path.Combine(folder, @"Log");
			string logFilePath = Application.dataPath + @"/../";

            LogHelper.Initialize(logFilePath, logFoler,5);
		}

		/// <summary>
		/// Only undoes the network init; the codec and format registration is left in place.
		/// </summary>
		private void FFMPEGDeInit()
		{
			ffmpeg.avformat_network_deinit();
		}
	}
}
