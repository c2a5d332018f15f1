/* Stands in for Windows' comdlg32.dll (mapped by Assembly-CSharp.dll.config): the open-file dialog answers with the
   file(s) the user chose. The user here is the Player's input: each `choose <path>` line names one more file for the
   next dialog (UserChoosesFile, the Player's side); with none named the dialog is cancelled. As the real dialog, it
   takes an existing file only when it must exist, and gives one file as its full path, several as the folder then
   each name. The save-file dialog takes the first file named, existing or not, and adds the default extension to a
   name without one. Only the entry points the scripts declare, and the Player's. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include "desktop.h"

#define OFN_ALLOWMULTISELECT 0x00000200
#define OFN_FILEMUSTEXIST 0x00001000
#define MAX_CHOSEN 64

typedef struct
{
    uint32_t lStructSize;
    intptr_t hwndOwner;
    intptr_t hInstance;
    const uint16_t *lpstrFilter;
    uint16_t *lpstrCustomFilter;
    uint32_t nMaxCustFilter;
    uint32_t nFilterIndex;
    uint16_t *lpstrFile;
    uint32_t nMaxFile;
    uint16_t *lpstrFileTitle;
    uint32_t nMaxFileTitle;
    const uint16_t *lpstrInitialDir;
    const uint16_t *lpstrTitle;
    uint32_t Flags;
    uint16_t nFileOffset;
    uint16_t nFileExtension;
    const uint16_t *lpstrDefExt;
    intptr_t lCustData;
    void *lpfnHook;
    const uint16_t *lpTemplateName;
    void *pvReserved;
    uint32_t dwReserved;
    uint32_t FlagsEx;
} OPENFILENAMEW;

static uint16_t *s_chosen[MAX_CHOSEN];
static int s_chosenCount;

static size_t wlen(const uint16_t *s)
{
    size_t n = 0;
    while (s[n]) n++;
    return n;
}

/* The index after the last folder separator. */
static size_t name_start(const uint16_t *path)
{
    size_t i, start = 0;
    for (i = 0; path[i]; i++)
        if (path[i] == '/' || path[i] == '\\') start = i + 1;
    return start;
}

static int file_exists(const uint16_t *path)
{
    char utf8[4096];
    size_t i, o = 0;
    struct stat st;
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
    return stat(utf8, &st) == 0 && S_ISREG(st.st_mode);
}

void clear_choice(void)
{
    int i;
    for (i = 0; i < s_chosenCount; i++) free(s_chosen[i]);
    s_chosenCount = 0;
}

int chosen_count(void)
{
    return s_chosenCount;
}

const uint16_t *chosen_path(int index)
{
    return index >= 0 && index < s_chosenCount ? s_chosen[index] : 0;
}

/* The Player's side: the user names one more file (or folder) for the next open-file (or folder) dialog. */
void UserChoosesFile(const uint16_t *path)
{
    size_t n;
    if (!path || !path[0] || s_chosenCount == MAX_CHOSEN) return;
    n = wlen(path);
    s_chosen[s_chosenCount] = malloc((n + 1) * sizeof(uint16_t));
    if (!s_chosen[s_chosenCount]) return;
    memcpy(s_chosen[s_chosenCount++], path, (n + 1) * sizeof(uint16_t));
}

int GetOpenFileNameW(OPENFILENAMEW *ofn)
{
    int count = s_chosenCount, i, ok = 1;
    size_t need, at, folder;
    if (!ofn || !ofn->lpstrFile || count == 0)
    {
        clear_choice();
        return 0; /* cancelled */
    }
    if (!(ofn->Flags & OFN_ALLOWMULTISELECT)) count = 1;
    for (i = 0; i < count && (ofn->Flags & OFN_FILEMUSTEXIST); i++)
        ok = ok && file_exists(s_chosen[i]);
    if (!ok)
    {
        clear_choice();
        return 0; /* the dialog takes no missing file: the user cancels */
    }
    folder = name_start(s_chosen[0]);
    if (count == 1)
        need = wlen(s_chosen[0]) + 2;
    else
    {
        need = (folder > 1 ? folder - 1 : folder) + 2;
        for (i = 0; i < count; i++) need += wlen(s_chosen[i] + name_start(s_chosen[i])) + 1;
    }
    if (need > ofn->nMaxFile)
    {
        clear_choice();
        return 0;
    }
    if (count == 1)
    {
        size_t n = wlen(s_chosen[0]), dot = n;
        memcpy(ofn->lpstrFile, s_chosen[0], (n + 1) * sizeof(uint16_t));
        ofn->lpstrFile[n + 1] = 0;
        for (at = n; at > folder; at--)
            if (s_chosen[0][at - 1] == '.') { dot = at; break; }
        ofn->nFileOffset = (uint16_t)folder;
        ofn->nFileExtension = (uint16_t)dot;
    }
    else
    {
        /* The folder (without its last separator), then each name, each ending in 0, then one more 0. */
        at = folder > 1 ? folder - 1 : folder;
        memcpy(ofn->lpstrFile, s_chosen[0], at * sizeof(uint16_t));
        ofn->lpstrFile[at++] = 0;
        ofn->nFileOffset = (uint16_t)at;
        ofn->nFileExtension = 0;
        for (i = 0; i < count; i++)
        {
            const uint16_t *name = s_chosen[i] + name_start(s_chosen[i]);
            size_t n = wlen(name);
            memcpy(ofn->lpstrFile + at, name, (n + 1) * sizeof(uint16_t));
            at += n + 1;
        }
        ofn->lpstrFile[at] = 0;
    }
    clear_choice();
    return 1;
}

int GetSaveFileNameW(OPENFILENAMEW *ofn)
{
    size_t n, ext = 0, folder, dot, at;
    if (!ofn || !ofn->lpstrFile || s_chosenCount == 0)
    {
        clear_choice();
        return 0; /* cancelled */
    }
    n = wlen(s_chosen[0]);
    folder = name_start(s_chosen[0]);
    for (dot = 0, at = n; at > folder; at--)
        if (s_chosen[0][at - 1] == '.') { dot = at; break; }
    if (!dot && ofn->lpstrDefExt && ofn->lpstrDefExt[0]) ext = wlen(ofn->lpstrDefExt) + 1;
    if (n + ext + 1 > ofn->nMaxFile)
    {
        clear_choice();
        return 0;
    }
    memcpy(ofn->lpstrFile, s_chosen[0], n * sizeof(uint16_t));
    if (ext)
    {
        ofn->lpstrFile[n] = '.';
        memcpy(ofn->lpstrFile + n + 1, ofn->lpstrDefExt, (ext - 1) * sizeof(uint16_t));
        dot = n + 1;
    }
    ofn->lpstrFile[n + ext] = 0;
    ofn->nFileOffset = (uint16_t)folder;
    ofn->nFileExtension = (uint16_t)(dot ? dot : n + ext);
    clear_choice();
    return 1;
}
