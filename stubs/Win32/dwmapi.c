/* Stands in for Windows' dwmapi.dll (mapped by Assembly-CSharp.dll.config): desktop composition is on, as it always is
   from Windows 8 on. Only the entry points the scripts declare. */
#include <stdint.h>

int32_t DwmIsCompositionEnabled(int32_t *enabled)
{
    if (!enabled) return (int32_t)0x80070057; /* E_INVALIDARG */
    *enabled = 1;
    return 0;
}
