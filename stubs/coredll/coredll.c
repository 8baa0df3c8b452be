/* Stand-in for Windows CE's coredll.dll: the calls the handheld adapters make, answered as they mean on this
   machine. SystemParametersInfo(SPI_GETOEMINFO) gives the device's OEM string: COREDLL_OEMINFO when set (the
   handheld this machine plays), else the machine's product name (/sys/class/dmi/id/product_name).
   KernelIoControl(IOCTL_HAL_GET_UUID) gives the 16 bytes of this machine's id (/etc/machine-id). There is no CE
   window manager or keyboard driver: hot keys cannot be registered, key events and user notifications go nowhere. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

#define SPI_GETOEMINFO 258
#define IOCTL_HAL_GET_UUID 0x01010034u
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_FILE_NOT_FOUND 2

static int last_error;

int GetLastError(void) { return last_error; }

static int read_line(const char *path, char *buf, size_t size)
{
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    if (!fgets(buf, (int)size, f)) { fclose(f); return 0; }
    fclose(f);
    buf[strcspn(buf, "\r\n")] = 0;
    return 1;
}

int SystemParametersInfo(unsigned action, unsigned param, uint16_t *pv, unsigned winini)
{
    char text[256];
    size_t i, n;
    if (action != SPI_GETOEMINFO) { last_error = ERROR_NOT_SUPPORTED; return 0; }
    const char *env = getenv("COREDLL_OEMINFO");
    if (env) { strncpy(text, env, sizeof(text) - 1); text[sizeof(text) - 1] = 0; }
    else if (!read_line("/sys/class/dmi/id/product_name", text, sizeof(text))) { last_error = ERROR_FILE_NOT_FOUND; return 0; }
    n = strlen(text);
    if (n + 1 > param) { last_error = ERROR_INSUFFICIENT_BUFFER; return 0; }
    for (i = 0; i <= n; i++) pv[i] = (unsigned char)text[i];
    return 1;
}

int KernelIoControl(unsigned code, void *in, int insize, unsigned char *out, int outsize, int *returned)
{
    char id[64];
    int i;
    if (code != IOCTL_HAL_GET_UUID) { last_error = ERROR_NOT_SUPPORTED; return 0; }
    if (outsize < 16) { last_error = ERROR_INSUFFICIENT_BUFFER; return 0; }
    if (!read_line("/etc/machine-id", id, sizeof(id)) || strlen(id) < 32) { last_error = ERROR_FILE_NOT_FOUND; return 0; }
    for (i = 0; i < 16; i++) { unsigned v; sscanf(id + i * 2, "%2x", &v); out[i] = (unsigned char)v; }
    if (returned) *returned = 16;
    return 1;
}

void NotifyWinUserSystem(int event) { }

int RegisterHotKey(void *hwnd, int id, unsigned modifiers, unsigned vk) { last_error = ERROR_NOT_SUPPORTED; return 0; }

int UnregisterHotKey(void *hwnd, int id) { last_error = ERROR_NOT_SUPPORTED; return 0; }

void keybd_event(unsigned char vk, unsigned char scan, unsigned flags, unsigned extra) { }
