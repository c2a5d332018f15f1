/*
 * Contract for a control bound to a BaseInstance and driven by SylaTec FSM states: entering a
 * state, quitting the old one, or switching.
 */
using System.Diagnostics;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using System.IO;
using UnityEngine.Profiling;
using Directory = System.IO.Directory;

namespace EltaTix
{
    public interface IBaseControl
    {
        BaseInstance Inst { get; set; }
        void Enter(SylaTec.FSMStateEnum state);
        void Quit(SylaTec.FSMStateEnum oldState);
        void Switch(SylaTec.FSMStateEnum oldState, SylaTec.FSMStateEnum destState);
    }
}
