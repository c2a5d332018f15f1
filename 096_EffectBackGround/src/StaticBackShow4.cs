using UnityEngine;
using PriviZo.FlyingText3D;

namespace EffectBackGround
{
    /// <summary>
    /// 紫色火焰
    /// </summary>
    [EffectBackStyle(EffectBackTypeEnum.StaticType4)]
    public class StaticBackShow4 : StaticBackShow{}
}
