/*
 * Registers the Edit and Play states with PPTStateManager and starts it in Edit; Release does
 * nothing.
 */
using SylaTec;
using System.Collections.Generic;

namespace ValsaRo
{
    class PPTStateComponent : IComponent
    {
        public string ComponentName
        {
            get
            {
                return "PPT状态";
            }
        }

        public void Init(string tempDirctory)
        {
            var dict = new Dictionary<FSMStateEnum, FSMState>();
            dict[FSMStateEnum.Edit] = new EditState();
            dict[FSMStateEnum.Play] = new PlayState();

            PPTStateManager.Instance.Initialize(dict);
            // The state map must be passed to Initialize before Transite switches into Edit.
            PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
        }

        public void Release()
        {
        }
    }
}
