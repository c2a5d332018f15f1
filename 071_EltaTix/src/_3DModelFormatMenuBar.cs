/*
 * Builds the 3D model format menu bar. It loads the reset-item bar from an asset bundle in
 * StreamingAssets, attaches it under this bar and hides its split.
 */
using System.IO;
using UnityEngine;

namespace EltaTix
{
    class _3DModelFormatMenuBar : MenuBarBase
    {
        protected override void OnInitialise()
        {
            base.OnInitialise();
            var itemFormatGO = LoadABGameObject(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/resetitemmenubar.ab"));
            if (itemFormatGO != null)
            {
                itemFormatGO.transform.SetParent(transform, false);
                itemFormatGO.AddComponent<ResetItemMenuBar>().ShowSplit(false);
            }
        }
    }
}
