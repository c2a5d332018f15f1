using PriviZo.FlyingText3D;
using UnityEngine;

namespace EffectBackGround
{
    /// <summary>
    /// 紫色水晶
    /// </summary>
    [EffectBackStyle(EffectBackTypeEnum.StaticType6)]
    public class StaticBackShow6 : StaticBackShow{}
}
