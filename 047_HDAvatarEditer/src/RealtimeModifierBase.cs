using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// 必须继承此类
    /// </summary>
    /// <typeparam name="CachedDataType">cache数据类型</typeparam>
    /// <typeparam name="ModifiedDataType">动态数据类型</typeparam>
    public abstract class RealtimeModifierBase<CachedDataType, ModifiedDataType> : IRealtimeModifier
        where CachedDataType : struct
        where ModifiedDataType : struct
    {
        /// <summary>
        /// cache的数据
        /// </summary>
        public CachedDataType CachedData { get; set; }

        /// <summary>
        /// 动态操作数据
        /// </summary>
        public ModifiedDataType ModifiedData { get; set; }

        /// <summary>
        /// 所属管理器
        /// </summary>
        public RealtimeModifierManager OwnerManager { get; set; }

        /// <summary>
        /// 所属character
        /// </summary>
        public CharacterBase Owner { get { return OwnerManager.Owner; } }

        /// <summary>
        /// Apply, Cache and Clean are left to each derived modifier; this base only holds the data
        /// and the owner link.
        /// </summary>
        public abstract void Apply();
        public abstract void Cache();
        public abstract void Clean();
    }
}
