/* Stand-in for libcups.so.2 with its print server (CUPS), the calls Mono's System.Drawing.Printing makes to reach a
   printer: the printers are the subfolders of $CUPS_STANDIN_DIR (none when unset). cupsPrintFile copies the page file
   that libgdiplus rendered (PostScript) into the printer's folder as job-<n>.ps (job-<n>.pdf for PDF). Each printer's
   PPD is <printer folder>/printer.ppd when there is one, else a generic PostScript printer's; the PPD and option
   parsing is the installed libcups' own (ppdOpenFile, ppdFindOption, ppdClose, cupsParseOptions, cupsFreeOptions). */
#include <dirent.h>
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef struct { char *name, *value; } cups_option_t;
typedef struct { char *name, *instance; int is_default, num_options; cups_option_t *options; } cups_dest_t;

static const char *printers_dir(void) { return getenv("CUPS_STANDIN_DIR"); }

static int by_name(const void *a, const void *b) { return strcmp(((const cups_dest_t *)a)->name, ((const cups_dest_t *)b)->name); }

int cupsGetDests(cups_dest_t **dests)
{
    int n = 0;
    *dests = NULL;
    const char *dir = printers_dir();
    DIR *d = dir ? opendir(dir) : NULL;
    if (!d) return 0;
    struct dirent *e;
    while ((e = readdir(d))) {
        char path[4096];
        struct stat st;
        if (e->d_name[0] == '.') continue;
        snprintf(path, sizeof path, "%s/%s", dir, e->d_name);
        if (stat(path, &st) || !S_ISDIR(st.st_mode)) continue;
        *dests = realloc(*dests, (n + 1) * sizeof(cups_dest_t));
        memset(&(*dests)[n], 0, sizeof(cups_dest_t));
        (*dests)[n++].name = strdup(e->d_name);
    }
    closedir(d);
    if (n) qsort(*dests, n, sizeof(cups_dest_t), by_name);
    return n;
}

void cupsFreeDests(int n, cups_dest_t *dests)
{
    for (int i = 0; i < n; i++) free(dests[i].name);
    free(dests);
}

/* No default printer is set (Mono then takes the first one). */
const char *cupsGetDefault(void) { return NULL; }

int cupsTempFd(char *filename, int len)
{
    const char *tmp = getenv("TMPDIR");
    snprintf(filename, len, "%s/cups-standin-XXXXXX", tmp && *tmp ? tmp : "/tmp");
    return mkstemp(filename);
}

static const char generic_ppd[] =
    "*PPD-Adobe: \"4.3\"\n*FormatVersion: \"4.3\"\n*FileVersion: \"1.0\"\n*LanguageVersion: English\n"
    "*LanguageEncoding: ISOLatin1\n*PCFileName: \"GENERIC.PPD\"\n*Manufacturer: \"Generic\"\n*Product: \"(PostScript)\"\n"
    "*ModelName: \"Generic PostScript Printer\"\n*ShortNickName: \"Generic PostScript\"\n*NickName: \"Generic PostScript Printer\"\n"
    "*PSVersion: \"(3010.000) 0\"\n*LanguageLevel: \"3\"\n*ColorDevice: True\n*DefaultColorSpace: RGB\n*FileSystem: False\n"
    "*Throughput: \"1\"\n*LandscapeOrientation: Plus90\n*TTRasterizer: Type42\n"
    "*OpenUI *PageSize/Page Size: PickOne\n*OrderDependency: 10 AnySetup *PageSize\n*DefaultPageSize: A4\n"
    "*PageSize A4/A4: \"<</PageSize[595 842]>>setpagedevice\"\n*PageSize Letter/US Letter: \"<</PageSize[612 792]>>setpagedevice\"\n"
    "*CloseUI: *PageSize\n"
    "*OpenUI *PageRegion: PickOne\n*OrderDependency: 10 AnySetup *PageRegion\n*DefaultPageRegion: A4\n"
    "*PageRegion A4/A4: \"<</PageSize[595 842]>>setpagedevice\"\n*PageRegion Letter/US Letter: \"<</PageSize[612 792]>>setpagedevice\"\n"
    "*CloseUI: *PageRegion\n"
    "*DefaultImageableArea: A4\n*ImageableArea A4/A4: \"0 0 595 842\"\n*ImageableArea Letter/US Letter: \"0 0 612 792\"\n"
    "*DefaultPaperDimension: A4\n*PaperDimension A4/A4: \"595 842\"\n*PaperDimension Letter/US Letter: \"612 792\"\n"
    "*OpenUI *InputSlot/Media Source: PickOne\n*OrderDependency: 20 AnySetup *InputSlot\n*DefaultInputSlot: Auto\n"
    "*InputSlot Auto/Automatic: \"\"\n*CloseUI: *InputSlot\n"
    "*OpenUI *Resolution/Resolution: PickOne\n*OrderDependency: 20 AnySetup *Resolution\n*DefaultResolution: 300dpi\n"
    "*Resolution 300dpi/300 DPI: \"<</HWResolution[300 300]>>setpagedevice\"\n*CloseUI: *Resolution\n"
    "*DefaultFont: Courier\n*Font Courier: Standard \"(002.004S)\" Standard ROM\n";

const char *cupsGetPPD(const char *name)
{
    static char path[4096];
    const char *dir = printers_dir();
    if (!dir || !name) return NULL;
    snprintf(path, sizeof path, "%s/%s/printer.ppd", dir, name);
    if (access(path, R_OK) == 0) return path;
    const char *tmp = getenv("TMPDIR");
    snprintf(path, sizeof path, "%s/cups-standin-generic-%d.ppd", tmp && *tmp ? tmp : "/tmp", (int)getpid());
    FILE *f = fopen(path, "w");
    if (!f) return NULL;
    fputs(generic_ppd, f);
    fclose(f);
    return path;
}

int cupsPrintFile(const char *name, const char *filename, const char *title, int num_options, cups_option_t *options)
{
    (void)title; (void)num_options; (void)options;
    const char *dir = printers_dir();
    char folder[4096], path[4200], head[4] = {0};
    struct stat st;
    if (!dir || !name) return 0;
    snprintf(folder, sizeof folder, "%s/%s", dir, name);
    if (stat(folder, &st) || !S_ISDIR(st.st_mode)) return 0;
    FILE *in = fopen(filename, "rb");
    if (!in) return 0;
    size_t got = fread(head, 1, 4, in);
    rewind(in);
    const char *ext = got == 4 && memcmp(head, "%PDF", 4) == 0 ? "pdf" : "ps";
    int job = 1;
    FILE *out = NULL;
    for (; job < 1000000; job++) {   /* next free job number in the printer's folder */
        snprintf(path, sizeof path, "%s/job-%d.%s", folder, job, ext);
        if (access(path, F_OK) != 0) { out = fopen(path, "wb"); break; }
    }
    if (!out) { fclose(in); return 0; }
    char buf[65536];
    size_t n;
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    fclose(in);
    fclose(out);
    return job;
}

/* PPD files and option strings: the installed libcups parses them (no print server needed). */
static void *real(const char *symbol)
{
    static void *lib;
    if (!lib) lib = dlopen("/lib/x86_64-linux-gnu/libcups.so.2", RTLD_NOW | RTLD_LOCAL);
    if (!lib) lib = dlopen("/usr/lib/x86_64-linux-gnu/libcups.so.2", RTLD_NOW | RTLD_LOCAL);
    return lib ? dlsym(lib, symbol) : NULL;
}

void *ppdOpenFile(const char *filename) { void *(*f)(const char *) = real("ppdOpenFile"); return f ? f(filename) : NULL; }
void *ppdFindOption(void *ppd, const char *option) { void *(*f)(void *, const char *) = real("ppdFindOption"); return f ? f(ppd, option) : NULL; }
void ppdClose(void *ppd) { void (*f)(void *) = real("ppdClose"); if (f) f(ppd); }
int cupsParseOptions(const char *arg, int num_options, cups_option_t **options)
{
    int (*f)(const char *, int, cups_option_t **) = real("cupsParseOptions");
    return f ? f(arg, num_options, options) : num_options;
}
void cupsFreeOptions(int num_options, cups_option_t *options)
{
    void (*f)(int, cups_option_t *) = real("cupsFreeOptions");
    if (f) f(num_options, options);
}
