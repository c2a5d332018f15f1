/*
 * Three options, bySpeek, byAnim and byBoth, fixed as 0 to 2.
 */
namespace AIAssistant
{
    public enum EndType
    {
        bySpeek = 0,
        byAnim = 1,
        byBoth = 2
    }
}
