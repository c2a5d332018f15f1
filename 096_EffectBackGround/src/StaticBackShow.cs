using PriviZo.FlyingText3D;
using UnityEngine;

namespace EffectBackGround
{
    /// <summary>
    /// 小火苗
    /// </summary>
    [EffectBackStyle(EffectBackTypeEnum.StaticType1)]
    public class StaticBackShow : IEffectBackControl
    {

    }
}
