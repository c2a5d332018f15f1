/*
 * Loads the reset-item bar's root object from streaming assets and parents it here, keeping its
 * local layout. Then attaches ResetItemMenuBar and hides its split line; nothing is added if
 * loading returns null.
 */
using System.IO;
using UnityEngine;

namespace EltaTix
{
    class FormulaFormatMenuBar : MenuBarBase
    {
        protected override void OnInitialise()
        {
            base.OnInitialise();
            GameObject formulaFormat = LoadABGameObject(Path.Combine( Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/resetitemmenubar.ab"));
            if (formulaFormat != null)
            {
                formulaFormat.transform.SetParent(transform, false);
                formulaFormat.AddComponent<ResetItemMenuBar>().ShowSplit(false);
            }
        }
    }
}
