// Stands in for the community FlowLayoutGroup script's UnityEngine.UI.FlowLayoutGroup: lays its children out left
// to right, SpacingX apart, starting a new row when the next child would pass the group's width (inside its
// padding); the group's preferred height is that of the rows.
namespace UnityEngine.UI
{
    public class FlowLayoutGroup : LayoutGroup
    {
        public float SpacingX;

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            float width = rectTransform.rect.width;
            SetLayoutInputForAxis(padding.left + padding.right, width, -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            float height = Place(false);
            SetLayoutInputForAxis(height, height, -1, 1);
        }

        public override void SetLayoutHorizontal()
        {
            Place(true);
        }

        public override void SetLayoutVertical()
        {
            Place(true);
        }

        // Walks the children in rows; places them when asked and returns the height the rows take.
        private float Place(bool apply)
        {
            float width = rectTransform.rect.width;
            float x = padding.left;
            float y = padding.top;
            float rowHeight = 0f;
            foreach (var child in rectChildren)
            {
                Vector2 size = child.sizeDelta;
                if (x > padding.left && x + size.x > width - padding.right)
                {
                    x = padding.left;
                    y += rowHeight;
                    rowHeight = 0f;
                }
                if (apply)
                {
                    SetChildAlongAxis(child, 0, x);
                    SetChildAlongAxis(child, 1, y);
                }
                x += size.x + SpacingX;
                rowHeight = Mathf.Max(rowHeight, size.y);
            }
            return y + rowHeight + padding.bottom;
        }
    }
}
