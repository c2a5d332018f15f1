/* Stands in for Windows' user32.dll (mapped by Assembly-CSharp.dll.config): the screen metrics of the player's screen,
   its monitors (one unless the Player's `screens <n>` line plugs in more, UserConnectsScreens), the window list (the player's window, owned by this process), focus, foreground,
   show state, place, size, z-order, styles, class style, layering and the drop-shadow setting kept as set, messages to it handled as a window without a
   handler of its own does, and the screen device context that gdi32.c answers for. Only the entry points the scripts
   declare. */
#include <stdint.h>
#include <string.h>
#include <unistd.h>
#include "desktop.h"

#define SM_CXSCREEN 0
#define SM_CYSCREEN 1
#define SM_CMONITORS 80

typedef int (*WNDENUMPROC)(intptr_t hwnd, intptr_t lParam);

#define ERROR_INVALID_PARAMETER 87
#define ERROR_INVALID_WINDOW_HANDLE 1400
#define ERROR_INVALID_INDEX 1413
#define ERROR_INVALID_MONITOR_HANDLE 1461

#define GWL_EXSTYLE (-20)
#define GWL_STYLE (-16)
#define WS_MAXIMIZE 0x01000000
#define WS_VISIBLE 0x10000000
#define WS_MINIMIZE 0x20000000
#define WS_EX_TOPMOST 0x00000008
#define WS_EX_LAYERED 0x00080000
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002
#define SWP_NOZORDER 0x0004
#define SWP_SHOWWINDOW 0x0040
#define SWP_HIDEWINDOW 0x0080
#define HWND_TOPMOST (-1)
#define HWND_NOTOPMOST (-2)
#define MONITORINFOF_PRIMARY 1
#define MONITOR_DEFAULTTONULL 0
#define GCL_STYLE (-26)
#define SPI_SETDROPSHADOW 0x1025

typedef struct
{
    int32_t left, top, right, bottom;
} RECT;

typedef struct
{
    uint32_t cbSize;
    RECT rcMonitor;
    RECT rcWork;
    uint32_t dwFlags;
    char szDevice[32]; /* MONITORINFOEXA only */
} MONITORINFOEXA;

/* Windows' MONITORENUMPROC: the monitor's rectangle by pointer (105 declares it so; 071 takes it by value, which Win64
   passes as that pointer, and reads only the monitor). */
typedef int (*MONITORENUMPROC)(intptr_t monitor, intptr_t hdcMonitor, RECT *monitorRect, intptr_t data);

/* The monitors, side by side from the primary one at (0,0), each of the screen's size; monitor i's handle is
   PLAYER_MONITOR + i. */
#define MAX_SCREENS 8
static int s_screens = 1;

static intptr_t s_focus = PLAYER_WINDOW;
static intptr_t s_foreground = PLAYER_WINDOW;
static int s_showCmd = 1; /* SW_SHOWNORMAL */
/* The player's window: Unity's (WS_OVERLAPPEDWINDOW, WS_CLIPCHILDREN, WS_CLIPSIBLINGS; WS_VISIBLE, WS_MINIMIZE and
   WS_MAXIMIZE follow the show state), over the whole screen. */
static uint32_t s_style = 0x06CF0000;
static uint32_t s_exStyle = 0x00040100; /* WS_EX_APPWINDOW, WS_EX_WINDOWEDGE */
static RECT s_rect = { 0, 0, SCREEN_WIDTH, SCREEN_HEIGHT };
static uint32_t s_layerKey, s_layerFlags;
static uint8_t s_layerAlpha = 255;
static uint32_t s_classStyle = 0x000B; /* CS_VREDRAW, CS_HREDRAW, CS_DBLCLKS */
static int s_dropShadow;

static int is_window(intptr_t hwnd)
{
    if (hwnd != PLAYER_WINDOW) set_last_error(ERROR_INVALID_WINDOW_HANDLE);
    return hwnd == PLAYER_WINDOW;
}

static uint32_t shown_style(void)
{
    uint32_t style = s_style & ~(WS_VISIBLE | WS_MINIMIZE | WS_MAXIMIZE);
    if (s_showCmd != 0) style |= WS_VISIBLE;                                                          /* not SW_HIDE */
    if (s_showCmd == 2 || s_showCmd == 6 || s_showCmd == 7 || s_showCmd == 11) style |= WS_MINIMIZE; /* minimised */
    if (s_showCmd == 3) style |= WS_MAXIMIZE;                                                         /* SW_MAXIMIZE */
    return style;
}

int GetSystemMetrics(int index)
{
    switch (index)
    {
    case SM_CXSCREEN: return SCREEN_WIDTH;
    case SM_CYSCREEN: return SCREEN_HEIGHT;
    case SM_CMONITORS: return s_screens;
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

int IsWindowVisible(intptr_t hwnd)
{
    return hwnd == PLAYER_WINDOW && (shown_style() & WS_VISIBLE) != 0;
}

int MoveWindow(intptr_t hwnd, int x, int y, int width, int height, int repaint)
{
    (void)repaint;
    if (!is_window(hwnd)) return 0;
    s_rect.left = x;
    s_rect.top = y;
    s_rect.right = x + width;
    s_rect.bottom = y + height;
    return 1;
}

/* insertAfter is read as 32 bits: 071 passes it as a handle, 105 as an int (a window handle's significant bits). */
int SetWindowPos(intptr_t hwnd, int insertAfter, int x, int y, int cx, int cy, int flags)
{
    if (!is_window(hwnd)) return 0;
    if (!(flags & SWP_NOMOVE))
    {
        s_rect.right += x - s_rect.left;
        s_rect.bottom += y - s_rect.top;
        s_rect.left = x;
        s_rect.top = y;
    }
    if (!(flags & SWP_NOSIZE))
    {
        s_rect.right = s_rect.left + cx;
        s_rect.bottom = s_rect.top + cy;
    }
    if (!(flags & SWP_NOZORDER))
    {
        if (insertAfter == HWND_TOPMOST) s_exStyle |= WS_EX_TOPMOST;
        else if (insertAfter == HWND_NOTOPMOST) s_exStyle &= ~WS_EX_TOPMOST;
    }
    if (flags & SWP_SHOWWINDOW) s_showCmd = 5; /* SW_SHOW */
    if (flags & SWP_HIDEWINDOW) s_showCmd = 0; /* SW_HIDE */
    return 1;
}

int GetWindowLongA(intptr_t hwnd, int index)
{
    if (!is_window(hwnd)) return 0;
    switch (index)
    {
    case GWL_STYLE: return (int)shown_style();
    case GWL_EXSTYLE: return (int)s_exStyle;
    default: set_last_error(ERROR_INVALID_INDEX); return 0;
    }
}

/* Returns the value before. A style's WS_VISIBLE shows or hides the window. */
int SetWindowLongA(intptr_t hwnd, int index, int value)
{
    int previous;
    if (!is_window(hwnd)) return 0;
    previous = GetWindowLongA(hwnd, index);
    switch (index)
    {
    case GWL_STYLE:
        s_style = (uint32_t)value;
        if (!(s_style & WS_VISIBLE)) s_showCmd = 0;
        else if (s_showCmd == 0) s_showCmd = 5;
        break;
    case GWL_EXSTYLE:
        s_exStyle = (uint32_t)value;
        break;
    default:
        return 0;
    }
    set_last_error(0);
    return previous;
}

/* Only for a layered window (WS_EX_LAYERED). */
int SetLayeredWindowAttributes(intptr_t hwnd, uint32_t key, uint8_t alpha, uint32_t flags)
{
    if (!is_window(hwnd)) return 0;
    if (!(s_exStyle & WS_EX_LAYERED))
    {
        set_last_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    s_layerKey = key;
    s_layerAlpha = alpha;
    s_layerFlags = flags;
    return 1;
}

/* The player's window has no handler of its own here (its proc is the default one, which answers 0 to the messages
   the scripts send, WM_COPYDATA's "not taken"); another window is not on this desktop. */
intptr_t SendMessageA(intptr_t hwnd, int message, intptr_t wParam, void *lParam)
{
    (void)message; (void)wParam; (void)lParam;
    is_window(hwnd);
    return 0;
}

/* The Player's side: the user connects this many monitors in all (1 to 8). */
void UserConnectsScreens(int count)
{
    if (count >= 1 && count <= MAX_SCREENS) s_screens = count;
}

static int screen_of(intptr_t monitor, RECT *rect)
{
    int i = (int)(monitor - PLAYER_MONITOR);
    if (i < 0 || i >= s_screens) return -1;
    rect->left = i * SCREEN_WIDTH;
    rect->top = 0;
    rect->right = rect->left + SCREEN_WIDTH;
    rect->bottom = SCREEN_HEIGHT;
    return i;
}

int EnumDisplayMonitors(int hdc, int clipRect, MONITORENUMPROC proc, int data)
{
    RECT screen;
    int i;
    (void)clipRect;
    if (!proc) return 0;
    for (i = 0; i < s_screens; i++)
    {
        screen_of(PLAYER_MONITOR + i, &screen);
        if (!proc(PLAYER_MONITOR + i, hdc, &screen, data)) return 0;
    }
    return 1;
}

/* MONITORINFO, or MONITORINFOEXA with the device's name, as cbSize says. */
int GetMonitorInfoA(intptr_t monitor, MONITORINFOEXA *info)
{
    RECT screen;
    int i = screen_of(monitor, &screen);
    if (i < 0)
    {
        set_last_error(ERROR_INVALID_MONITOR_HANDLE);
        return 0;
    }
    if (!info || (info->cbSize != 40 && info->cbSize != sizeof(MONITORINFOEXA)))
    {
        set_last_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    info->rcMonitor = screen;
    info->rcWork = screen;
    info->dwFlags = i == 0 ? MONITORINFOF_PRIMARY : 0;
    if (info->cbSize == sizeof(MONITORINFOEXA))
    {
        strcpy(info->szDevice, "\\\\.\\DISPLAY1");
        info->szDevice[11] = (char)('1' + i);
    }
    return 1;
}

int GetWindowRect(intptr_t hwnd, RECT *rect)
{
    if (!is_window(hwnd) || !rect) return 0;
    *rect = s_rect;
    return 1;
}

typedef struct
{
    int32_t x, y;
} POINT;

/* The monitor the point is on; a point off them has none when none is asked for, else the nearest. */
intptr_t MonitorFromPoint(POINT point, uint32_t flags)
{
    int on = point.x >= 0 && point.y >= 0 && point.x < s_screens * SCREEN_WIDTH && point.y < SCREEN_HEIGHT;
    int i = point.x < 0 ? 0 : point.x / SCREEN_WIDTH;
    if (!on && flags == MONITOR_DEFAULTTONULL) return 0;
    return PLAYER_MONITOR + (i < s_screens ? i : s_screens - 1);
}

uint32_t GetClassLongA(intptr_t hwnd, int index)
{
    if (!is_window(hwnd)) return 0;
    if (index != GCL_STYLE) { set_last_error(ERROR_INVALID_INDEX); return 0; }
    return s_classStyle;
}

/* Returns the value before. */
uint32_t SetClassLongA(intptr_t hwnd, int index, uint32_t value)
{
    uint32_t previous = GetClassLongA(hwnd, index);
    if (hwnd != PLAYER_WINDOW || index != GCL_STYLE) return 0;
    s_classStyle = value;
    return previous;
}

/* The settings the scripts set: the drop shadow under windows (its value given in pvParam). */
int SystemParametersInfoA(uint32_t action, uint32_t param, int pvParam, uint32_t winIni)
{
    (void)param; (void)winIni;
    if (action != SPI_SETDROPSHADOW)
    {
        set_last_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    s_dropShadow = pvParam != 0;
    return 1;
}

/* 64-bit SetWindowLong: the styles are 32-bit values. */
intptr_t SetWindowLongPtrA(intptr_t hwnd, int index, intptr_t value)
{
    return SetWindowLongA(hwnd, index, (int)value);
}
