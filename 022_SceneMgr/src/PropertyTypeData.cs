/*
 * Value struct of three string property fields, copied on assignment.
 */
namespace SceneMgr
{
    public struct PropertyTypeData
    {
        public string ACProperty;
        public string factoryProperty;
        public string customProperty;
    }
}
