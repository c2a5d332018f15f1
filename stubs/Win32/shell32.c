/* Stands in for Windows' shell32.dll (mapped by Assembly-CSharp.dll.config): SHGetFileInfo gives a file's icon, a blank
   one (art is not drawn here) of the size asked for, made by the GDI+ that Mono's System.Drawing uses (libgdiplus, whose
   image handles System.Drawing.Icon.FromHandle takes); the folder dialog (SHBrowseForFolder) answers, as the open-file
   dialog of comdlg32.c does, with the folder the Player's next `choose` line named (none, or no folder: cancelled);
   the known folders are this user's XDG folders. Only the entry points the scripts declare. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include "desktop.h"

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

intptr_t blank_icon(int size)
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

#define MAX_PATH 260

typedef struct
{
    intptr_t hwndOwner;
    void *pidlRoot;
    char *pszDisplayName;
    const char *lpszTitle;
    uint32_t ulFlags;
    void *lpfn;
    intptr_t lParam;
    int32_t iImage;
} BROWSEINFOA;

/* An item ID list: one item, its size (2 bytes) then the folder's full path (UTF-16, with its 0), then a 0 size. */
void *SHBrowseForFolderA(BROWSEINFOA *info)
{
    const uint16_t *chosen = chosen_path(0);
    char *path = chosen ? utf16_to_path(chosen) : 0;
    const char *name;
    struct stat st;
    size_t n = 0, size;
    uint8_t *pidl = 0;
    uint16_t cb;
    if (info && path && stat(path, &st) == 0 && S_ISDIR(st.st_mode))
    {
        while (chosen[n]) n++;
        size = 2 + (n + 1) * 2;
        if (size < 0xFFFF && (pidl = malloc(size + 2)))
        {
            cb = (uint16_t)size;
            memcpy(pidl, &cb, 2);
            memcpy(pidl + 2, chosen, (n + 1) * 2);
            memset(pidl + size, 0, 2);
            if (info->pszDisplayName)
            {
                size_t len = strlen(path);
                while (len > 1 && path[len - 1] == '/') path[--len] = 0;
                name = strrchr(path, '/');
                name = name && name[1] ? name + 1 : path;
                snprintf(info->pszDisplayName, MAX_PATH, "%s", name);
            }
            info->iImage = 0;
        }
    }
    free(path);
    clear_choice(); /* a dialog takes the user's choice, or is cancelled */
    return pidl;
}

/* The folder's path (UTF-8, as Mono marshals this call here); a path of MAX_PATH or more does not fit. */
int SHGetPathFromIDListA(const uint8_t *pidl, char *path)
{
    uint16_t cb;
    const uint16_t *item;
    char *utf8;
    size_t n = 0;
    if (!pidl || !path) return 0;
    memcpy(&cb, pidl, 2);
    if (cb < 4) { path[0] = 0; return 0; }
    item = (const uint16_t *)(pidl + 2);
    while (item[n]) n++;
    utf8 = n < MAX_PATH ? utf16_to_path(item) : 0;
    if (!utf8) { path[0] = 0; return 0; }
    snprintf(path, MAX_PATH * 3, "%s", utf8);
    free(utf8);
    return 1;
}

typedef struct
{
    uint32_t data1;
    uint16_t data2, data3;
    uint8_t data4[8];
} GUID;

static const GUID FOLDERID_Downloads = { 0x374DE290, 0x123F, 0x4565, { 0x91, 0x64, 0x39, 0xC4, 0x92, 0x5E, 0x46, 0x7B } };

/* The user's XDG folder (user-dirs.dirs' XDG_<key>_DIR, $HOME-relative), else $HOME/<fallback>. malloc'd. */
static char *xdg_user_dir(const char *key, const char *fallback)
{
    const char *home = getenv("HOME"), *config = getenv("XDG_CONFIG_HOME");
    char file[4096], line[4096], want[64], *dir = 0;
    FILE *f;
    if (!home) home = "/";
    if (config && *config) snprintf(file, sizeof file, "%s/user-dirs.dirs", config);
    else snprintf(file, sizeof file, "%s/.config/user-dirs.dirs", home);
    snprintf(want, sizeof want, "XDG_%s_DIR=\"", key);
    if ((f = fopen(file, "r")))
    {
        while (!dir && fgets(line, sizeof line, f))
        {
            char *value, *end;
            if (strncmp(line, want, strlen(want)) != 0) continue;
            value = line + strlen(want);
            if (!(end = strchr(value, '"'))) continue;
            *end = 0;
            if (strncmp(value, "$HOME", 5) == 0)
            {
                size_t n = strlen(home) + strlen(value + 5) + 1;
                if ((dir = malloc(n))) snprintf(dir, n, "%s%s", home, value + 5);
            }
            else dir = strdup(value);
        }
        fclose(f);
    }
    if (!dir)
    {
        size_t n = strlen(home) + strlen(fallback) + 2;
        if ((dir = malloc(n))) snprintf(dir, n, "%s/%s", home, fallback);
    }
    return dir;
}

/* The path is this machine's (allocated as CoTaskMemAlloc would be here: malloc). */
int32_t SHGetKnownFolderPath(const GUID *folderId, uint32_t flags, intptr_t token, uint16_t **path)
{
    char *dir = 0;
    (void)flags; (void)token;
    if (!path) return (int32_t)0x80070057; /* E_INVALIDARG */
    *path = 0;
    if (folderId && memcmp(folderId, &FOLDERID_Downloads, sizeof(GUID)) == 0) dir = xdg_user_dir("DOWNLOAD", "Downloads");
    else return (int32_t)0x80070057;
    if (!dir) return (int32_t)0x8007000E; /* E_OUTOFMEMORY */
    *path = utf8_to_utf16(dir);
    free(dir);
    return *path ? 0 : (int32_t)0x8007000E;
}
