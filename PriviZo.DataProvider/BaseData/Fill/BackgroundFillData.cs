// The project's own "show the slide background" fill description.
using UnityEngine;

namespace PriviZo.DataProvider.BaseData.Fill
{
    /// <summary>
    /// A shape that shows the part of the page background behind it: the page's own fill and the
    /// page rectangle it is drawn over.
    /// </summary>
    public class BackgroundFillData : FillData
    {
        public Rect backgroundArea;

        public FillData backgroundFillData;
    }
}
