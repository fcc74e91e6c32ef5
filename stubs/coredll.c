/* Stand-in for coredll.dll, the library of the device's OS: only GetModuleFileName, which gives
   the full path of the running program, the .exe that mono runs, read from /proc/self/cmdline. */
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

unsigned int GetModuleFileName(void *hModule, char *lpFileName, int nSize)
{
    char args[4096];
    char path[PATH_MAX];
    char *p;
    size_t n;
    FILE *f;

    if (nSize <= 0 || (f = fopen("/proc/self/cmdline", "r")) == NULL)
        return 0;
    n = fread(args, 1, sizeof(args) - 1, f);
    fclose(f);
    args[n] = '\0';

    /* The first argument that names an .exe is the program; the ones before it are mono's. */
    for (p = args; p < args + n; p += strlen(p) + 1)
    {
        size_t len = strlen(p);
        if (len > 4 && strcmp(p + len - 4, ".exe") == 0 && realpath(p, path) != NULL)
        {
            len = strlen(path);
            if (len > (size_t)nSize - 1)
                len = (size_t)nSize - 1;
            memcpy(lpFileName, path, len);
            lpFileName[len] = '\0';
            return (unsigned int)len;
        }
    }
    return 0;
}
