/*
 * A drawable that always reports itself valid and draws as PImage.Clear; ToString gives its full
 * type name.
 */
namespace PriviZo.PPTParseRender
{
    public class EmptyShape : IDrawable
    {
        public bool IsValid
        {
            get
            {
                return true;
            }
        }

        public PImage Draw()
        {
            return PImage.Clear;
        }

        public override string ToString()
        {
            return typeof(EmptyShape).FullName;
        }
    }
}
