/* Stands in for the product's LormeLix library (mapped by Assembly-CSharp.dll.config): the user's file-type
   associations, which Windows keeps in the registry per user (an extension's ProgId). Here they are this user's, kept
   in $XDG_CONFIG_HOME/LormeLix/associations (else ~/.config/...), one "<extension>=<ProgId>" line each: associating
   sets the extension's line, undoing it takes the line off while it names that ProgId, and the check reads it.
   Only the entry points the scripts declare (strings UTF-8, as Mono marshals them here). */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define MAX_LINES 256

static int store_path(char *path, size_t size, int make)
{
    const char *config = getenv("XDG_CONFIG_HOME"), *home = getenv("HOME");
    char dir[4096];
    if (config && *config) snprintf(dir, sizeof dir, "%s/LormeLix", config);
    else if (home && *home) snprintf(dir, sizeof dir, "%s/.config/LormeLix", home);
    else return 0;
    if (make)
    {
        char parent[4096], *slash;
        snprintf(parent, sizeof parent, "%s", dir);
        slash = strrchr(parent, '/');
        if (slash) { *slash = 0; mkdir(parent, 0700); }
        if (mkdir(dir, 0700) != 0 && errno != EEXIST) return 0;
    }
    snprintf(path, size, "%s/associations", dir);
    return 1;
}

/* The lines of the store; returns their count, -1 when it cannot be read (none yet: 0). */
static int read_lines(char lines[][512])
{
    char path[4200];
    FILE *f;
    int n = 0;
    if (!store_path(path, sizeof path, 0)) return -1;
    if (!(f = fopen(path, "r"))) return errno == ENOENT ? 0 : -1;
    while (n < MAX_LINES && fgets(lines[n], 512, f))
    {
        lines[n][strcspn(lines[n], "\r\n")] = 0;
        if (lines[n][0]) n++;
    }
    fclose(f);
    return n;
}

static int write_lines(char lines[][512], int n)
{
    char path[4200], temp[4300];
    FILE *f;
    int i;
    if (!store_path(path, sizeof path, 1)) return 0;
    snprintf(temp, sizeof temp, "%s.new", path);
    if (!(f = fopen(temp, "w"))) return 0;
    for (i = 0; i < n; i++) fprintf(f, "%s\n", lines[i]);
    if (fclose(f) != 0) return 0;
    return rename(temp, path) == 0;
}

/* The line of the extension (matched without case, as Windows' registry keys are), -1: none. */
static int find(char lines[][512], int n, const char *extension)
{
    size_t len = strlen(extension);
    int i;
    for (i = 0; i < n; i++)
        if (strncasecmp(lines[i], extension, len) == 0 && lines[i][len] == '=') return i;
    return -1;
}

static int valid(const char *progId, const char *extension)
{
    return progId && extension && *progId && *extension && !strchr(progId, '\n') && !strchr(extension, '=') && !strchr(extension, '\n')
        && strlen(progId) + strlen(extension) < 500;
}

int AssocFileType(const char *progId, const char *extension)
{
    static char lines[MAX_LINES][512];
    int n, i;
    if (!valid(progId, extension)) { errno = EINVAL; return 0; }
    if ((n = read_lines(lines)) < 0) return 0;
    i = find(lines, n, extension);
    if (i < 0)
    {
        if (n == MAX_LINES) { errno = ENOSPC; return 0; }
        i = n++;
    }
    snprintf(lines[i], 512, "%s=%s", extension, progId);
    return write_lines(lines, n);
}

int UnAssocFileType(const char *progId, const char *extension)
{
    static char lines[MAX_LINES][512];
    int n, i;
    if (!valid(progId, extension)) { errno = EINVAL; return 0; }
    if ((n = read_lines(lines)) < 0) return 0;
    i = find(lines, n, extension);
    if (i < 0 || strcmp(lines[i] + strlen(extension) + 1, progId) != 0) return 1; /* not associated with it */
    memmove(lines[i], lines[i + 1], (size_t)(n - i - 1) * sizeof lines[0]);
    return write_lines(lines, n - 1);
}

int IsAssocFileType(const char *progId, const char *extension)
{
    static char lines[MAX_LINES][512];
    int n, i;
    if (!valid(progId, extension)) return 0;
    if ((n = read_lines(lines)) < 0) return 0;
    i = find(lines, n, extension);
    return i >= 0 && strcmp(lines[i] + strlen(extension) + 1, progId) == 0;
}
