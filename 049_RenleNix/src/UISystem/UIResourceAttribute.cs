/*
 * Names a UI resource either by module and resource name, or by a single path. The path loses
 * everything from its last dot and then one leading slash, so "/UI/Login.prefab" gives "UI/Login".
 * Each constructor sets only its own properties and leaves the others null.
 */
using System;

namespace RenleNix.UISystem
{

    public class UIResourceAttribute : Attribute
    {
        public string ResourceName { get; protected set; }
        public string ModuleName { get; protected set; }
        public string ResourcePath { get; protected set; } 

        public UIResourceAttribute(string module,string name)
        {
            ModuleName = module;
            ResourceName = name;
        }

        public UIResourceAttribute(string path)
        {
            if (null == path)
            {
                return;
            }

            int nDotPos = path.LastIndexOf(".");
            if (-1 == nDotPos)
            {
                ResourcePath = path;
            }
            else
            {
                ResourcePath = path.Substring(0, nDotPos);
            }

            if (ResourcePath.IndexOf("/") == 0)
            {
                ResourcePath = ResourcePath.Substring(1);
            }
        }
    }
}
