using UnityEngine;
using PriviZo.FlyingText3D;

namespace EffectBackGround
{
    /// <summary>
    /// 蓝色火焰
    /// </summary>
    [EffectBackStyle(EffectBackTypeEnum.StaticType5)]
    public class StaticBackShow5 : StaticBackShow{}
}
