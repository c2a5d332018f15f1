/*
 * Loads all menus for IModule types when the VL awake callback runs while the component is
 * enabled.
 */
using FrameworkCore;
using FrameworkUI;
using Tomato.Modularity;

namespace FrameworkShell
{
    public class MenuBehaviour : VLComponent
    {
        void OnVLAwake()
        {
            if (enabled)
            {
                MenuManager.Instance.LoadAllMenus(typeof(IModule));
            }
        }
    }
}
