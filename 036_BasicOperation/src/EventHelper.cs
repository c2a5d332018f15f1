using System;

namespace BasicOperation
{
    /// <summary>
    /// Gizmo handle helpers: a handle object is named after the kind it drives.
    /// </summary>
    public static class EventHelper
    {
        private const string ScaleballPrefix = "Dragball";

        /// <summary>
        /// The kind named by a handle object's name ("MoveStep", "RotateByXAxis"...; a "(Clone)" suffix
        /// or a numbered copy such as "MoveStep (2)" names the same kind); the scale balls
        /// "Dragball0" to "Dragball7" are Scaleball; else None.
        /// </summary>
        public static GizmoKind GetGizmoKindByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return GizmoKind.None;
            }
            if (name.StartsWith(ScaleballPrefix))
            {
                return GizmoKind.Scaleball;
            }
            string kindName = name.Replace("(Clone)", string.Empty);
            int space = kindName.IndexOf(' ');
            if (space > 0)
            {
                kindName = kindName.Substring(0, space);
            }
            GizmoKind kind;
            if (Enum.TryParse(kindName.Trim(), out kind) && Enum.IsDefined(typeof(GizmoKind), kind))
            {
                return kind;
            }
            return GizmoKind.None;
        }
    }
}
