using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;

namespace SylaTec
{
    /// <summary>
    /// 动作撤销恢复信息(Undo、redo时根据此字段处理)
    /// </summary>
    public class ActionUndoRedoInfo
    {
        /// <summary>
        /// 动作数据
        /// </summary>
        public ActionData actionData = null;

        /// <summary>
        /// reset时，用于判断目标Item
        /// </summary>
        public BaseInstance item = null;

        /// <summary>
        /// 动作索引
        /// </summary>
        public int actionIndex = -1;
    }
}
