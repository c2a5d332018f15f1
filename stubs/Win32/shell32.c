/* Stands in for Windows' shell32.dll (mapped by Assembly-CSharp.dll.config): SHGetFileInfo gives a file's icon, a blank
   one (art is not drawn here) of the size asked for, made by the GDI+ that Mono's System.Drawing uses (libgdiplus, whose
   image handles System.Drawing.Icon.FromHandle takes). Only the entry points the scripts declare. */
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>

#define SHGFI_ICON 0x00000100
#define SHGFI_SMALLICON 0x00000001
#define PIXEL_FORMAT_32BPP_ARGB 0x0026200A

typedef struct
{
    intptr_t hIcon;
    int32_t iIcon;
    uint32_t dwAttributes;
} SHFILEINFO_HEAD;

#define GDIPLUS_NOT_INITIALIZED 18

typedef int (*CreateBitmapFromScan0)(int width, int height, int stride, int format, void *scan0, void **bitmap);
typedef struct
{
    uint32_t GdiplusVersion;
    void *DebugEventCallback;
    int32_t SuppressBackgroundThread;
    int32_t SuppressExternalCodecs;
} GdiplusStartupInput;
typedef int (*Startup)(uintptr_t *token, const GdiplusStartupInput *input, void *output);

static intptr_t blank_icon(int size)
{
    static void *gdiplus;
    CreateBitmapFromScan0 create;
    void *bitmap = 0;
    int status;
    if (!gdiplus && !(gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW))) return 0;
    create = (CreateBitmapFromScan0)dlsym(gdiplus, "GdipCreateBitmapFromScan0");
    if (!create) return 0;
    status = create(size, size, size * 4, PIXEL_FORMAT_32BPP_ARGB, 0, &bitmap);
    if (status == GDIPLUS_NOT_INITIALIZED)
    {
        /* GDI+ not started yet in this process (System.Drawing starts it on first use): started as it does. */
        GdiplusStartupInput input = { 1, 0, 0, 0 };
        uintptr_t token;
        Startup startup = (Startup)dlsym(gdiplus, "GdiplusStartup");
        if (!startup || startup(&token, &input, 0) != 0) return 0;
        status = create(size, size, size * 4, PIXEL_FORMAT_32BPP_ARGB, 0, &bitmap);
    }
    return status == 0 ? (intptr_t)bitmap : 0;
}

intptr_t SHGetFileInfo(const char *path, uint32_t fileAttributes, void *info, uint32_t infoSize, uint32_t flags)
{
    SHFILEINFO_HEAD head;
    (void)fileAttributes;
    if (!path || !info || infoSize < sizeof head) return 0;
    memset(info, 0, infoSize);
    memset(&head, 0, sizeof head);
    if (flags & SHGFI_ICON)
    {
        head.hIcon = blank_icon(flags & SHGFI_SMALLICON ? 16 : 32);
        if (!head.hIcon) return 0;
    }
    memcpy(info, &head, sizeof head);
    return 1;
}
