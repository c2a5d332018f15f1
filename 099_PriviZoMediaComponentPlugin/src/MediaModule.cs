/*
 * Starts the media component at load, pointing it at the ThirdPlugins/Media folder under Unity's
 * streaming assets path.
 */
using System.IO;
using Tomato.Modularity;
using UnityEngine;

namespace PriviZo.MediaComponentPlugin
{
	[Module(ModuleName = "3DPPT_MEDIA_PLUGIN", OnDemand = false)]
	public class MediaModule : IModule
	{
		public void Initialize(object parameter)
		{
			MediaComponent.MediaModule.Instance.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Media/"));
		}
	}
}
