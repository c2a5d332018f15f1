using PriviZo.FlyingText3D;
using UnityEngine;

namespace EffectBackGround
{
    /// <summary>
    /// 黄色水晶
    /// </summary>
    [EffectBackStyle(EffectBackTypeEnum.StaticType7)]
    public class StaticBackShow7 : StaticBackShow{}
}
