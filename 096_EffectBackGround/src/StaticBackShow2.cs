using UnityEngine;
using PriviZo.FlyingText3D;

namespace EffectBackGround
{
    /// <summary>
    /// 燃烧的火焰
    /// </summary>
    [EffectBackStyle(EffectBackTypeEnum.StaticType2)]
    public class StaticBackShow2 : StaticBackShow{}
}
