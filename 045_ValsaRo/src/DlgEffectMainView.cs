using UnityEngine;
using GalroRo;

namespace ValsaRo
{
    //特效菜单界面
    class DlgEffectMainView : DlgBase
    {
    }
}
