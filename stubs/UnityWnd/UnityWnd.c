/* Stands in for the product's UnityWnd.dll (mapped by Assembly-CSharp.dll.config), the app window's native helper:
   it takes the window to hook and the handlers for its messages, minimising and restoring (kept until release; the
   window here gets no message from outside, so none is called), the taskbar's app id (kept), and gives a file's icon
   as the shell does (shell32's SHGetFileInfo in the Win32 stand-in, libWin32.so beside this library: a blank one).
   Only the entry points the scripts call. */
#define _GNU_SOURCE /* dladdr */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int (*WndProcHandler)(uint32_t message, intptr_t wParam, intptr_t lParam);
typedef int (*WndStateHandler)(void);

static intptr_t s_window;
static WndProcHandler s_procHandler;
static WndStateHandler s_minimiseHandler, s_restoreHandler;
static uint16_t *s_appUserModelId;

int Init(intptr_t hwnd)
{
    s_window = hwnd;
    return hwnd != 0;
}

int RegisterWinProcHandle(WndProcHandler handler)
{
    s_procHandler = handler;
    return 1;
}

int RegisterMixSizeHandle(WndStateHandler handler)
{
    s_minimiseHandler = handler;
    return 1;
}

int RegisterRestoreHandle(WndStateHandler handler)
{
    s_restoreHandler = handler;
    return 1;
}

void release(void)
{
    s_window = 0;
    s_procHandler = 0;
    s_minimiseHandler = s_restoreHandler = 0;
}

void SetAppUserModeId(const uint16_t *id)
{
    size_t n = 0;
    uint16_t *copy = 0;
    if (id)
    {
        while (id[n]) n++;
        copy = malloc((n + 1) * sizeof(uint16_t));
        if (!copy) return;
        memcpy(copy, id, (n + 1) * sizeof(uint16_t));
    }
    free(s_appUserModelId);
    s_appUserModelId = copy;
}

typedef intptr_t (*GetFileInfo)(const char *path, uint32_t attributes, void *info, uint32_t size, uint32_t flags);

/* The large icon (SHGFI_ICON) of the file, folder or drive, whose attributes type gives. */
intptr_t GetSystemIconByPath(const uint16_t *path, uint32_t type)
{
    static void *win32;
    struct { intptr_t hIcon; int32_t iIcon; uint32_t dwAttributes; char names[520]; } info;
    char utf8[4096];
    size_t i, o = 0;
    GetFileInfo getFileInfo;
    if (!path) return 0;
    if (!win32)
    {
        Dl_info self;
        char lib[4096], *slash;
        if (!dladdr((void *)GetSystemIconByPath, &self) || !self.dli_fname) return 0;
        strncpy(lib, self.dli_fname, sizeof lib - 16);
        lib[sizeof lib - 16] = 0;
        slash = strrchr(lib, '/');
        strcpy(slash ? slash + 1 : lib, "libWin32.so");
        if (!(win32 = dlopen(lib, RTLD_NOW | RTLD_LOCAL))) return 0;
    }
    getFileInfo = (GetFileInfo)dlsym(win32, "SHGetFileInfo");
    if (!getFileInfo) return 0;
    for (i = 0; path[i] && o + 4 < sizeof utf8; i++)
    {
        uint32_t c = path[i];
        if (c >= 0xD800 && c < 0xDC00 && path[i + 1] >= 0xDC00 && path[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (path[++i] - 0xDC00);
        if (c < 0x80) utf8[o++] = (char)c;
        else if (c < 0x800) { utf8[o++] = (char)(0xC0 | c >> 6); utf8[o++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { utf8[o++] = (char)(0xE0 | c >> 12); utf8[o++] = (char)(0x80 | (c >> 6 & 0x3F)); utf8[o++] = (char)(0x80 | (c & 0x3F)); }
        else { utf8[o++] = (char)(0xF0 | c >> 18); utf8[o++] = (char)(0x80 | (c >> 12 & 0x3F)); utf8[o++] = (char)(0x80 | (c >> 6 & 0x3F)); utf8[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    utf8[o] = 0;
    if (!getFileInfo(utf8, type, &info, sizeof info, 0x100 /* SHGFI_ICON, large */)) return 0;
    return info.hIcon;
}
