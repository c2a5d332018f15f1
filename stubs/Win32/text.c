/* Text for the Win32 stand-ins (not a Windows library of its own): Windows' wide (UTF-16) strings to this machine's
   UTF-8 and back, and Windows paths, whose separators are '\' as well as '/', as this machine's paths. */
#include <stdint.h>
#include <stdlib.h>
#include "desktop.h"

char *utf16_to_utf8(const uint16_t *text)
{
    size_t n = 0, i, o = 0;
    char *out;
    if (!text) return 0;
    while (text[n]) n++;
    out = malloc(n * 3 + 1);
    if (!out) return 0;
    for (i = 0; i < n; i++)
    {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = (char)(0xC0 | c >> 6); out[o++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { out[o++] = (char)(0xE0 | c >> 12); out[o++] = (char)(0x80 | (c >> 6 & 0x3F)); out[o++] = (char)(0x80 | (c & 0x3F)); }
        else { out[o++] = (char)(0xF0 | c >> 18); out[o++] = (char)(0x80 | (c >> 12 & 0x3F)); out[o++] = (char)(0x80 | (c >> 6 & 0x3F)); out[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[o] = 0;
    return out;
}

char *utf16_to_path(const uint16_t *path)
{
    char *out = utf16_to_utf8(path), *p;
    for (p = out; p && *p; p++)
        if (*p == '\\') *p = '/';
    return out;
}

uint16_t *utf8_to_utf16(const char *text)
{
    const unsigned char *s = (const unsigned char *)text;
    size_t n = 0, o = 0;
    uint16_t *out;
    if (!text) return 0;
    while (s[n]) n++;
    out = malloc((n + 1) * sizeof(uint16_t));
    if (!out) return 0;
    while (*s)
    {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- > 0 && (*s & 0xC0) == 0x80) c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000)
        {
            out[o++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
            out[o++] = (uint16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
        }
        else out[o++] = (uint16_t)c;
    }
    out[o] = 0;
    return out;
}
