/*
 * Copies every field declared on T, public or not and static or instance, from one object to
 * another by reflection, then returns the target. If either argument is null, the target is
 * returned unchanged.
 */
using System.Reflection;

namespace PriviZo.DynamicNumber
{
    class Tools
    {
        public static T CopyField<T>(T from, T to) where T : new()
        {
            if (from != null && to != null)
            {
                var type = typeof(T);
                // The flags do not reach private fields declared on base classes of T.
                var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (var item in fields)
                {
                    item.SetValue(to, item.GetValue(from));
                }
            }
            return to;
        }
    }
}
