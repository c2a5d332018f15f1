using System;

namespace PhotoWallAnimStyle
{
    /// <summary>
    /// Marks a photo-wall style class with the show type it plays; PWAnimCommon.InitData maps the
    /// show type to the class by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PWAnimStyleAttribute : Attribute
    {
        public PhotoWallShowType typeExtend;

        public PWAnimStyleAttribute(PhotoWallShowType typeExtend)
        {
            this.typeExtend = typeExtend;
        }
    }
}
