/*
 * Delegate types for callbacks that take nothing, one int, an object, a string, or a from/to int
 * pair.
 */
namespace _3DPPT_IMAGE
{
    public delegate void DelegateFor(int i);

    public delegate void DelegateInt(int value);

    public delegate void DelegateObject(object obj);

    public delegate void DelegateProcess(int from, int to);

    public delegate void DelegateString(string value);

    public delegate void DelegateVoid();
}
