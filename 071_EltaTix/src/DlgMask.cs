/*
 * Mask dialog loaded from its asset bundle path; enter and exit only run base behaviour.
 */
namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmask.ab")]
    public class DlgMask : DlgModelBase
    {
        protected override void OnEnter()
        {
            base.OnEnter();
        }

        protected override void OnExit()
        {
            base.OnExit();
        }
    }
}
