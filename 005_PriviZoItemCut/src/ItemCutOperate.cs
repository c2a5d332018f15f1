namespace PriviZo.ItemCut
{
    /// <summary>
    /// Values of ImageCutInstance.operateType for the crop frame's scale operations. The editor sets
    /// operateType from its CutOperateType (None 0, Create 1, Undo 2, Redo 3, ExitUndo 4); the scale
    /// operations follow those.
    /// </summary>
    public static class ItemCutOperate
    {
        public const int ScaleStart = 5;
        public const int ScaleEnd = 6;
    }
}
