// The project's own solid fill description.
using UnityEngine;

namespace PriviZo.DataProvider.BaseData.Fill
{
    public class SolidFillData : FillData
    {
        public Color32 color;
    }
}
