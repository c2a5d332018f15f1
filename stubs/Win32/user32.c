/* Stands in for Windows' user32.dll (mapped by Assembly-CSharp.dll.config): the screen metrics of the player's screen,
   the window list (the player's window, owned by this process), focus, foreground and show state kept as set, and the
   screen device context that gdi32.c answers for. Only the entry points the scripts declare. */
#include <stdint.h>
#include <unistd.h>
#include "desktop.h"

#define SM_CXSCREEN 0
#define SM_CYSCREEN 1
#define SM_CMONITORS 80

typedef int (*WNDENUMPROC)(intptr_t hwnd, intptr_t lParam);

static intptr_t s_focus = PLAYER_WINDOW;
static intptr_t s_foreground = PLAYER_WINDOW;
static int s_showCmd = 1; /* SW_SHOWNORMAL */

static int is_window(intptr_t hwnd)
{
    return hwnd == PLAYER_WINDOW;
}

int GetSystemMetrics(int index)
{
    switch (index)
    {
    case SM_CXSCREEN: return SCREEN_WIDTH;
    case SM_CYSCREEN: return SCREEN_HEIGHT;
    case SM_CMONITORS: return 1;
    default: return 0;
    }
}

int EnumWindows(WNDENUMPROC proc, intptr_t lParam)
{
    proc(PLAYER_WINDOW, lParam);
    return 1;
}

int EnumChildWindows(intptr_t parent, WNDENUMPROC proc, intptr_t lParam)
{
    (void)parent; (void)proc; (void)lParam;
    return 0; /* no child windows */
}

uint32_t GetWindowThreadProcessId(intptr_t hwnd, uint32_t *processId)
{
    if (!is_window(hwnd))
    {
        if (processId) *processId = 0;
        return 0;
    }
    if (processId) *processId = (uint32_t)getpid();
    return (uint32_t)getpid(); /* the window was made on the main thread */
}

/* The player's window has no title here (Unity's titles it with the product name, which this library is not told). */
int GetWindowTextW(intptr_t hwnd, uint16_t *text, int maxCount)
{
    (void)hwnd;
    if (text && maxCount > 0) text[0] = 0;
    return 0;
}

intptr_t SetFocus(intptr_t hwnd)
{
    intptr_t previous = s_focus;
    if (hwnd != 0 && !is_window(hwnd)) return 0;
    s_focus = hwnd;
    return previous;
}

int SetForegroundWindow(intptr_t hwnd)
{
    if (!is_window(hwnd)) return 0;
    s_foreground = hwnd;
    return 1;
}

/* Returns whether the window was visible before. */
int ShowWindow(intptr_t hwnd, int showCmd)
{
    int wasVisible;
    if (!is_window(hwnd)) return 0;
    wasVisible = s_showCmd != 0;
    s_showCmd = showCmd;
    return wasVisible;
}

/* The screen's device context (for a null window) or the window's. */
intptr_t GetDC(intptr_t hwnd)
{
    if (hwnd != 0 && !is_window(hwnd)) return 0;
    return hwnd == 0 ? 0x20010 : 0x20020;
}

int ReleaseDC(intptr_t hwnd, intptr_t hdc)
{
    (void)hwnd;
    return hdc == 0x20010 || hdc == 0x20020;
}

int SetProcessDPIAware(void)
{
    return 1;
}
