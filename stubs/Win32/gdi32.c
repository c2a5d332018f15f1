/* Stands in for Windows' gdi32.dll (mapped by Assembly-CSharp.dll.config instead of Mono's libgdiplus, which has no
   GetDeviceCaps): the device capabilities of the player's screen (desktop.h), for the device contexts user32.c hands out. */
#include <stdint.h>
#include "desktop.h"

#define HORZSIZE 4
#define VERTSIZE 6
#define HORZRES 8
#define VERTRES 10
#define LOGPIXELSX 88
#define LOGPIXELSY 90

int GetDeviceCaps(intptr_t hdc, int index)
{
    if (hdc != 0x20010 && hdc != 0x20020) return 0;
    switch (index)
    {
    case HORZSIZE: return (SCREEN_WIDTH * 254 + SCREEN_DPI * 5) / (SCREEN_DPI * 10);  /* millimetres */
    case VERTSIZE: return (SCREEN_HEIGHT * 254 + SCREEN_DPI * 5) / (SCREEN_DPI * 10);
    case HORZRES: return SCREEN_WIDTH;
    case VERTRES: return SCREEN_HEIGHT;
    case LOGPIXELSX:
    case LOGPIXELSY: return SCREEN_DPI;
    default: return 0;
    }
}
