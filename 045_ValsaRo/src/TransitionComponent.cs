/*
 * Ties transition effect playback to the component lifecycle; Init and Release only forward to
 * TransitionPlayControl's instance.
 */
using SylaTec;
using ValsaRo;
using UnityEngine;

namespace ValsaRo
{
    class TransitionComponent: IComponent
    {
        public string ComponentName
        {
            get { return "转场特效"; }
        }

        public void Init(string tempDirctory)
        {
            TransitionPlayControl.Instance.Init();
        }

        public void Release()
        {
            TransitionPlayControl.Instance.Release();
        }
    }
}
