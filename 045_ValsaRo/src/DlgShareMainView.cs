using UnityEngine;
using GalroRo;

namespace ValsaRo
{
    //分享菜单界面
    class DlgShareMainView : DlgBase
    {
    }
}
