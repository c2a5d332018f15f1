/*
 * A plain data holder of seven public string fields with no logic of its own.
 */
namespace HDAvatarEditer
{
    public class CatePathData
    {
        public string CatePath;
        public string LibraryName;
        public string ResourceType;
    
        public string TypeAttribute;
        public string PartType;
        public string DefiniteType;
        public string WrinkleType;
    }

 
}
