namespace PriviZo.UndoRedo
{
    /// <summary>
    /// Destory is called only when an entry is dropped by a clear or by a new push that discards
    /// redo. Trims and removals do not call it.
    /// </summary>
    public abstract class UndoRedoOperation
    {
        /// <summary>
        /// 撤销
        /// </summary>
        public virtual void Undo()
        {

        }
        /// <summary>
        /// 重做
        /// </summary>
        public virtual void Redo()
        {

        }
        /// <summary>
        /// 方面继承释放
        /// </summary>
        public virtual void Destory()
        {

        }
    }
}
