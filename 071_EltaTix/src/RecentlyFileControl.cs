/*
 * Marked for container registration with Singleton = true; holds one public field, OPEN_MAX_NUM,
 * set to 3.
 */
using SylaTec;
using UnityEngine;
using PriviZo;
using PriviZo.Components.RecentFileList;
using ND3DPPTCommon.Extension;

namespace EltaTix
{
    [Autofac.Register(Singleton = true)]
    public class RecentlyFileControl
    {
        public int OPEN_MAX_NUM = 3;
    }
}
