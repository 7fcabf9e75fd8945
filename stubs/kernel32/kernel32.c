/* Stand-in for the Windows API's kernel32 library: GetPrivateProfileString, which reads INI files.
   Built as libkernel32.so so that Mono finds it for [DllImport("kernel32")]. */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

/* A null section lists all section names, a null key all key names of the section, each name
   followed by \0 and the list by another \0; otherwise the key's value. A missing file, section
   or key gives the default. Returns the characters copied without the final \0; when the buffer
   is too small the result is truncated and size-2 (lists) or size-1 (a value) is returned. */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *result, int size, const char *filename)
{
    FILE *in = filename ? fopen(filename, "r") : NULL;
    char *line = NULL, *data = NULL, *s, *eq;
    size_t cap = 0, n = 0;
    int list = section == NULL || key == NULL, insection = 0, found = 0;
    FILE *out = open_memstream(&data, &n);

    while (in && getline(&line, &cap, in) >= 0 && !(found && !list))
    {
        s = trim(line);
        if (*s == '[' && (eq = strchr(s, ']')) != NULL)
        {
            *eq = 0;
            s = trim(s + 1);
            insection = section != NULL && strcasecmp(s, section) == 0;
            if (section == NULL)
                fwrite(s, 1, strlen(s) + 1, out), found = 1;
        }
        else if (insection && *s != ';' && (eq = strchr(s, '=')) != NULL)
        {
            *eq = 0;
            s = trim(s);
            if (key == NULL)
                fwrite(s, 1, strlen(s) + 1, out), found = 1;
            else if (strcasecmp(s, key) == 0)
                fputs(trim(eq + 1), out), found = 1;
        }
    }
    if (!found && def != NULL)
        fputs(def, out);
    fclose(out);
    free(line);
    if (in)
        fclose(in);

    if ((int)n + 1 > size)
        n = size - (list ? 2 : 1);
    memcpy(result, data, n);
    result[n] = 0;
    if (list && (int)n + 1 < size)
        result[n + 1] = 0;
    free(data);
    return (int)n;
}
