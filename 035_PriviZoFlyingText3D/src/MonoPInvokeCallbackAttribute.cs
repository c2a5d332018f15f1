/// <summary>
/// Empty marker attribute; Mono and IL2CPP ahead-of-time compilation match native callback methods
/// by this attribute name.
/// </summary>
public class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute()
    {
    }
}
