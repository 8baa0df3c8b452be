/* Stand-in for Windows' kernel32.dll module loader calls of 018's FileLoader: LoadLibraryEx opens a native
   library (dlopen; the UTF-16 file name is converted to UTF-8), GetProcAddress finds an export in it (dlsym).
   Mapped for those two entries only in Alnotor.dll.config. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>

static char *utf8(const uint16_t *w)
{
    size_t n = 0;
    while (w[n]) n++;
    char *s = malloc(n * 3 + 1), *p = s;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) { c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00); }
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | (c >> 6); *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | (c >> 12); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | (c >> 18); *p++ = 0x80 | ((c >> 12) & 0x3F); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return s;
}

void *LoadLibraryEx(const uint16_t *fileName, void *reserved, int flags)
{
    (void)reserved; (void)flags;
    char *name = utf8(fileName);
    void *h = dlopen(name, RTLD_NOW | RTLD_LOCAL);
    free(name);
    return h;
}

void *LoadLibraryExW(const uint16_t *fileName, void *reserved, int flags) { return LoadLibraryEx(fileName, reserved, flags); }

void *GetProcAddress(void *module, const char *procName)
{
    return module ? dlsym(module, procName) : NULL;
}
