using UnityEngine;
using PriviZo.FlyingText3D;

namespace EffectBackGround
{
    /// <summary>
    /// 绿色火焰
    /// </summary>
    [EffectBackStyle(EffectBackTypeEnum.StaticType3)]
    public class StaticBackShow3 : StaticBackShow{}
}
