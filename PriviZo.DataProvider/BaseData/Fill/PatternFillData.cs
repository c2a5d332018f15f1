// The project's own pattern (hatch) fill description.
using UnityEngine;

namespace PriviZo.DataProvider.BaseData.Fill
{
    public class PatternFillData : FillData
    {
        public Pattern pattern;

        public Color32 foreground;

        public Color32 background;
    }
}
