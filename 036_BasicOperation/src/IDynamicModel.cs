using UnityEngine;

namespace BasicOperation
{
    #region 接口 - 动态模型
    /// <summary>
    /// Dynamtic model.
    /// </summary>
    interface IDynamicModel
    {
        /// <summary>
        /// False means Update and CalcBounds have nothing to follow for this model.
        /// </summary>
        bool IsDynamicModel { get; }

        /// <summary>
        /// 初始化。
        /// </summary>
        /// <param name="bounds"></param>
        void Init(DynamicModelBounds bounds);
        /// <summary>
        /// 更新。
        /// </summary>
        bool Update();
        /// <summary>
        /// 更新边边界。
        /// </summary>
        void CalcBounds();

        /// <summary>
        /// 暂停边边界生产
        /// 仅针对在点击了一个按钮后，有后续的表现。
        /// </summary>
        void PauseCalcBounds();
        /// <summary>
        /// 取消边边界生产的暂停
        /// 仅针对在点击了一个按钮后，有后续的表现。
        /// </summary>
        void UnPauseCalcBounds();
    }
    #endregion
}
