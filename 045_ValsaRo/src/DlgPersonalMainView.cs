using UnityEngine;
using GalroRo;

namespace ValsaRo
{
    //我的菜单界面
    class DlgPersonalMainView : DlgBase
    {
    }
}
