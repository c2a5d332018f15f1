using UnityEngine;

namespace PriviZo.Painter
{
    /// <summary>
    /// The pen's colour selector (its view from the painter's bundle), tied to the tool module it colours.
    /// </summary>
    public class ColorSelector : MonoBehaviour
    {
        public ThirdToolModule ThirdToolModule { get; set; }
    }
}
