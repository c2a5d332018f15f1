namespace ND3DPPTCommon
{
    /// <summary>
    /// An action of two arguments run at most at a set rate (the UI fitter keeps one for window resizes; it calls
    /// nothing on it).
    /// </summary>
    public class ThrottledAction<T1, T2>
    {
    }
}
