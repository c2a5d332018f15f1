/*
 * Holds one static, replaceable list of ints shared by every caller.
 */
using System.Collections.Generic;
namespace PriviZo.FlyingText3D
{
    public class HistoryFont
    {
        static List<int> _fonts = new List<int>();
        public static List<int> histroyFonts
        {
            get { return _fonts; }
            set { _fonts = value; }
        }
    }
}
