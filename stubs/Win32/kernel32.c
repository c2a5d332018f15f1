/* Stands in for Windows' kernel32.dll GetPrivateProfileString (mapped by Assembly-CSharp.dll.config for that entry
   only): a key's value read from an INI file ([section] lines, key = value), the default when the file, section or
   key is missing. Strings come as UTF-8 (Mono's CharSet.Auto here); the path may use Windows' backslashes. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *retval, int size, const char *file)
{
    const char *value = def ? def : "";
    char path[4096], line[4096], found[4096];
    snprintf(path, sizeof path, "%s", file ? file : "");
    for (char *p = path; *p; p++) if (*p == '\\') *p = '/';
    FILE *f = fopen(path, "r");
    if (f)
    {
        int inSection = 0;
        while (fgets(line, sizeof line, f))
        {
            char *l = trim(line);
            if (*l == '[')
            {
                char *close = strchr(l, ']');
                if (close) *close = '\0';
                inSection = section && strcasecmp(trim(l + 1), section) == 0;
            }
            else if (inSection && key)
            {
                char *eq = strchr(l, '=');
                if (eq)
                {
                    *eq = '\0';
                    if (strcasecmp(trim(l), key) == 0)
                    {
                        snprintf(found, sizeof found, "%s", trim(eq + 1));
                        value = found;
                        break;
                    }
                }
            }
        }
        fclose(f);
    }
    if (size <= 0 || !retval) return 0;
    snprintf(retval, (size_t)size, "%s", value);
    return (int)strlen(retval);
}
