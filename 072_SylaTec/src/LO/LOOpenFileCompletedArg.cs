/*
 * Plain data carriers for the result of opening a file: the file id plus the elements and
 * animations collected as unsupported, each pairing parsed source data with what was created from
 * it.
 */
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTParse;
using System.Collections.Generic;

namespace SylaTec.LO
{
    public class LOOpenFileCompletedArg
    {
        public string fileId;
        public UnsupportedData unsupportedData;
    }

    public class UnsupportedData
    {
        public List<OtherUnsupportedElement> items;
        public List<UnsupportedAnimation> anims;
    }

    public class UnsupportedAnimation
    {
        public AnimData oriAnimData;
        public ActionData actionData;
    }

    public class OtherUnsupportedElement
    {
        public List<BaseInstance> instance;
        public LOSlideItemData lOSlideItemData;
    }
}
