/*
 * Keeps a static table from action type to the effect options a user can pick for that type.
 * InitEffectDict fills the table with nine action types. ReleaseEffectDict empties it. The two
 * query methods only read it, so queries made before initialisation or after a release find
 * nothing. InitEffectDict uses Dictionary.Add, so calling it twice without a release in between
 * throws on the first duplicate key.
 */
namespace SylaTec
{
    using PriviZo.ActionComponent;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Lookup from action type to the effect options offered for it; InitEffectDict must run before
    /// either query returns anything.
    /// </summary>
    public static class ActionEffectHelper
    {
        /// <summary>
        /// 时间效果与动作效果类型一致； 
        /// 分类为 type = 动作效果类型；
        /// 对象为 type = 动作效果数据组ID
        /// </summary>
        static readonly Dictionary<ActionTypeID, List<ActionEffectSelectionType>> EffectSelectionDictionary = new Dictionary<ActionTypeID, List<ActionEffectSelectionType>>();
        
        /// <summary>
        /// 初始化配置字典
        /// </summary>
        static public void InitEffectDict()
        {
            // Effect Rotation
            EffectSelectionDictionary.Add(ActionTypeID.RotateEffect, new List<ActionEffectSelectionType>
            {
                ActionEffectSelectionType.Point,
                ActionEffectSelectionType.Direction,
                ActionEffectSelectionType.Strength,
                ActionEffectSelectionType.Rotation,
                ActionEffectSelectionType.OneByOne
            });
        
            // Effect Rotation Timeline 
            EffectSelectionDictionary.Add(ActionTypeID.RotateEffect2, new List<ActionEffectSelectionType>
            {
                ActionEffectSelectionType.Point,
                ActionEffectSelectionType.Direction,
                ActionEffectSelectionType.Strength,
                ActionEffectSelectionType.Rotation,
                ActionEffectSelectionType.OneByOne
            });
            
            // Effect Swing
            EffectSelectionDictionary.Add(ActionTypeID.SwingEffect, new List<ActionEffectSelectionType>
            {
                ActionEffectSelectionType.SwingTextDirection,
                ActionEffectSelectionType.Strength,
                ActionEffectSelectionType.Times,
                ActionEffectSelectionType.OneByOne
            });

            // Effect Split
            EffectSelectionDictionary.Add(ActionTypeID.SplitEffect, new List<ActionEffectSelectionType>
            {
                ActionEffectSelectionType.OpenDirection,
                ActionEffectSelectionType.Strength
            });
        
            // Effect Break
            EffectSelectionDictionary.Add(ActionTypeID.BreakEffect, new List<ActionEffectSelectionType>
            {
                ActionEffectSelectionType.FlowDirection,
                ActionEffectSelectionType.Strength
            });

            // Flicker offers no strength option, unlike the rotation and swing entries, but keeps
            // Times and OneByOne.
            EffectSelectionDictionary.Add(ActionTypeID.FlickerEffect, new List<ActionEffectSelectionType>
            {
                ActionEffectSelectionType.Direction,
                ActionEffectSelectionType.Times,
                ActionEffectSelectionType.Rotation,
                ActionEffectSelectionType.OneByOne
            });

            // Jump3DEffect mixes the model direction option with the plain Strength and Times
            // options.
            EffectSelectionDictionary.Add(ActionTypeID.Jump3DEffect, new List<ActionEffectSelectionType>
            {
                ActionEffectSelectionType.ModelDirection,
                ActionEffectSelectionType.Strength,
                ActionEffectSelectionType.Times,
                ActionEffectSelectionType.Rotation
            });
            
            
            // Jump3DEffect2 swaps Strength for ModelStrength and drops Times; SpiralEffect below
            // registers the same three options.
            EffectSelectionDictionary.Add(ActionTypeID.Jump3DEffect2, new List<ActionEffectSelectionType>
            {
                ActionEffectSelectionType.ModelDirection,
                ActionEffectSelectionType.ModelStrength,
                ActionEffectSelectionType.Rotation
            });

            EffectSelectionDictionary.Add(ActionTypeID.SpiralEffect, new List<ActionEffectSelectionType>
            {
                ActionEffectSelectionType.ModelDirection,
                ActionEffectSelectionType.ModelStrength,
                ActionEffectSelectionType.Rotation
            });

        }

        /// <summary>
        /// 释放配置字典
        /// </summary>
        static public void ReleaseEffectDict()
        {
            // After clearing, both queries treat every type as unregistered until InitEffectDict
            // runs again, and this is the only shown way to call it a second time without a
            // duplicate-key exception.
            EffectSelectionDictionary.Clear();
        }
        
        /// <summary>
        /// 是否存在效果能选择
        /// </summary>
        /// <param name="actionTypeId"></param>
        /// <returns></returns>
        static public bool HasEffectSelection(ActionTypeID actionTypeId)
        {
            // True only for the nine types added by InitEffectDict, and false for all of them
            // before it runs or after a release.
            return EffectSelectionDictionary.Keys.Contains(actionTypeId);
        }
        /// <summary>
        /// 获取效果能选择的列表
        /// </summary>
        /// <param name="actionTypeId"></param>
        /// <returns></returns>
        static public List<ActionEffectSelectionType> GetEffectSelectionList(ActionTypeID actionTypeId)
        {
            if (!HasEffectSelection(actionTypeId))
            {
                // Unregistered types yield null, not an empty list, so callers must check for
                // null.
                return null;
            }
            return EffectSelectionDictionary[actionTypeId].Clone();
        }
    }
}
