using PriviZo.FlyingText3D;
using UnityEngine;

namespace EffectBackGround
{
    /// <summary>
    /// 白色水晶
    /// </summary>
    [EffectBackStyle(EffectBackTypeEnum.StaticType8)]
    public class StaticBackShow8 : StaticBackShow{}
}
