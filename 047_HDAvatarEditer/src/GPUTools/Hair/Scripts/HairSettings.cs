/*
 * Enabling builds the buffers only when a strand provider is set. Disabling disposes them through
 * the command and drops the command, but leaves RuntimeData in place. RebuildHairSetting disposes
 * the old command, gives RuntimeData a fresh instance and builds into it.
 */
using GPUTools.Hair.Scripts.Runtime.Commands;
using GPUTools.Hair.Scripts.Runtime.Data;
using GPUTools.Hair.Scripts.Settings;
using UnityEngine;

namespace GPUTools.Hair.Scripts
{
    /// <summary>
    /// A hair's settings; when enabled it builds its runtime buffers from the strands of
    /// StandsSettings.Provider (RebuildHairSetting builds them again).
    /// </summary>
    public class HairSettings : MonoBehaviour
    {
        public HairStandsSettings StandsSettings = new HairStandsSettings();
        public HairPhysicsSettings PhysicsSettings = new HairPhysicsSettings();
        public HairRenderSettings RenderSettings = new HairRenderSettings();
        public HairLODSettings LODSettings = new HairLODSettings();

        public HairRuntimeData RuntimeData { get; private set; }
        public BuildHair HairBuidCommand { get; private set; }

        private void OnEnable()
        {
            if (StandsSettings.Provider != null)
                RebuildHairSetting();
        }

        private void OnDisable()
        {
            if (HairBuidCommand != null)
                HairBuidCommand.Dispose();
            HairBuidCommand = null;
        }

        public void RebuildHairSetting()
        {
            // Must come before RuntimeData is replaced: BuildHair.Dispose frees the buffers it
            // finds on settings.RuntimeData, so swapping the order would leave the old buffers
            // unfreed.
            if (HairBuidCommand != null)
                HairBuidCommand.Dispose();
            RuntimeData = new HairRuntimeData();
            HairBuidCommand = new BuildHair(this);
            HairBuidCommand.Build();
        }
    }
}
