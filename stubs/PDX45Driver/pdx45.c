/* Stand-in for the third-party barcode-terminal driver (in-process COM add-in, class "Addon.PDX45") that 018's
   PassthroughDriver loads through DllGetClassObject and proxies. It speaks the host's add-in contract
   (IInitDone, ILanguageExtender) with the driver's own property and method names; with no scanner here its
   properties are a plain store of the values the host sets, and every method call fails with ResultCode -1
   ("no device") and returns FALSE. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_NOINTERFACE 0x80004002u
#define E_INVALIDARG 0x80070057u
#define VT_EMPTY 0
#define VT_I4 3
#define VT_BSTR 8
#define VT_BOOL 11

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint16_t vt, r1, r2, r3; union { int32_t lVal; int16_t boolVal; uint16_t *bstrVal; int64_t llVal; void *rec[2]; }; } VARIANT;

static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IClassFactory = { 1, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IInitDone = { 0x6E3A4C21, 0x8E0B, 0x4F4B, { 0x9A, 0x51, 0x2D, 0x1B, 0x6C, 0x0E, 0x7A, 0x10 } };
static const GUID IID_ILanguageExtender = { 0x6E3A4C22, 0x8E0B, 0x4F4B, { 0x9A, 0x51, 0x2D, 0x1B, 0x6C, 0x0E, 0x7A, 0x10 } };

static const char *props[] = { "DeviceEnabled", "ResultCode", "ResultDescription", "FormNumber", "ReportFieldIndex",
                               "ReportField", "ReportRecordCount", "ReportFieldCount" };
static const char *methods[] = { "BeginAdd", "SetRecord", "EndAdd", "BeginReport", "GetRecord" };
#define NPROPS (int)(sizeof(props) / sizeof(props[0]))
#define NMETHODS (int)(sizeof(methods) / sizeof(methods[0]))

/* BSTR as the runtime allocates it: byte length before the characters, freed by the caller */
static uint16_t *bstr(const char *s)
{
    size_t n = strlen(s);
    char *p = malloc(4 + 2 * n + 2);
    *(uint32_t *)p = (uint32_t)(2 * n);
    uint16_t *w = (uint16_t *)(p + 4);
    for (size_t i = 0; i < n; i++) w[i] = (unsigned char)s[i];
    w[n] = 0;
    return w;
}

static uint16_t *bstrdup16(const uint16_t *s)
{
    size_t n = s ? ((uint32_t *)s)[-1] / 2 : 0;
    char *p = malloc(4 + 2 * n + 2);
    *(uint32_t *)p = (uint32_t)(2 * n);
    uint16_t *w = (uint16_t *)(p + 4);
    if (n) memcpy(w, s, 2 * n);
    w[n] = 0;
    return w;
}

static int find(const char **names, int count, const uint16_t *name)
{
    for (int i = 0; i < count; i++) {
        const char *s = names[i];
        int j = 0;
        while (s[j] && name[j] == (unsigned char)s[j]) j++;
        if (!s[j] && !name[j]) return i;
    }
    return -1;
}

typedef struct Driver { void **initDone; void **extender; int refs; VARIANT values[NPROPS]; } Driver;
#define FROM_EXT(p) ((Driver *)((char *)(p) - offsetof(Driver, extender)))
#define FROM_INIT(p) ((Driver *)((char *)(p) - offsetof(Driver, initDone)))
#include <stddef.h>

static uint32_t query(Driver *d, const GUID *iid, void **out)
{
    if (!memcmp(iid, &IID_IInitDone, sizeof(GUID)) || !memcmp(iid, &IID_IUnknown, sizeof(GUID))) *out = &d->initDone;
    else if (!memcmp(iid, &IID_ILanguageExtender, sizeof(GUID))) *out = &d->extender;
    else { *out = NULL; return E_NOINTERFACE; }
    d->refs++;
    return S_OK;
}

static void set_result(Driver *d, int code)
{
    d->values[1].vt = VT_I4;
    d->values[1].lVal = code;
}

/* IInitDone */
static uint32_t id_QI(void *self, const GUID *iid, void **out) { return query(FROM_INIT(self), iid, out); }
static uint32_t id_AddRef(void *self) { return ++FROM_INIT(self)->refs; }
static uint32_t id_Release(void *self) { return --FROM_INIT(self)->refs; }
static uint32_t id_Init(void *self, void *connection) { (void)self; (void)connection; return S_OK; }
static uint32_t id_Done(void *self) { (void)self; return S_OK; }
static uint32_t id_GetInfo(void *self, void **info) { (void)self; (void)info; return S_OK; }
static void *initDoneVtbl[] = { id_QI, id_AddRef, id_Release, id_Init, id_Done, id_GetInfo };

/* ILanguageExtender */
static uint32_t le_QI(void *self, const GUID *iid, void **out) { return query(FROM_EXT(self), iid, out); }
static uint32_t le_AddRef(void *self) { return ++FROM_EXT(self)->refs; }
static uint32_t le_Release(void *self) { return --FROM_EXT(self)->refs; }
static uint32_t le_RegisterExtensionAs(void *self, uint16_t **name) { (void)self; *name = bstr("PDX45"); return S_OK; }
static uint32_t le_GetNProps(void *self, int32_t *n) { (void)self; *n = NPROPS; return S_OK; }
static uint32_t le_FindProp(void *self, uint16_t *name, int32_t *num) { (void)self; *num = find(props, NPROPS, name); return S_OK; }
static uint32_t le_GetPropName(void *self, int32_t num, int32_t alias, uint16_t **name)
{
    (void)self; (void)alias;
    if (num < 0 || num >= NPROPS) return E_INVALIDARG;
    *name = bstr(props[num]);
    return S_OK;
}
static uint32_t le_GetPropVal(void *self, int32_t num, VARIANT *v)
{
    Driver *d = FROM_EXT(self);
    if (num < 0 || num >= NPROPS) return E_INVALIDARG;
    *v = d->values[num];
    if (v->vt == VT_BSTR) v->bstrVal = bstrdup16(v->bstrVal);
    return S_OK;
}
static uint32_t le_SetPropVal(void *self, int32_t num, VARIANT *v)
{
    Driver *d = FROM_EXT(self);
    if (num < 0 || num >= NPROPS) return E_INVALIDARG;
    VARIANT copy = *v;
    if (copy.vt == VT_BSTR) copy.bstrVal = bstrdup16(copy.bstrVal);
    else if (copy.vt != VT_I4 && copy.vt != VT_BOOL) copy.vt = VT_EMPTY;
    if (d->values[num].vt == VT_BSTR) free((char *)d->values[num].bstrVal - 4);
    d->values[num] = copy;
    return S_OK;
}
static uint32_t le_IsPropReadable(void *self, int32_t num, int16_t *r) { (void)self; *r = (num >= 0 && num < NPROPS) ? -1 : 0; return S_OK; }
static uint32_t le_IsPropWritable(void *self, int32_t num, int16_t *r) { (void)self; *r = (num >= 0 && num < NPROPS) ? -1 : 0; return S_OK; }
static uint32_t le_GetNMethods(void *self, int32_t *n) { (void)self; *n = NMETHODS; return S_OK; }
static uint32_t le_FindMethod(void *self, uint16_t *name, int32_t *num) { (void)self; *num = find(methods, NMETHODS, name); return S_OK; }
static uint32_t le_GetMethodName(void *self, int32_t num, int32_t alias, uint16_t **name)
{
    (void)self; (void)alias;
    if (num < 0 || num >= NMETHODS) return E_INVALIDARG;
    *name = bstr(methods[num]);
    return S_OK;
}
static uint32_t le_GetNParams(void *self, int32_t num, int32_t *n) { (void)self; (void)num; *n = 0; return S_OK; }
static uint32_t le_GetParamDefValue(void *self, int32_t num, int32_t param, VARIANT *v) { (void)self; (void)num; (void)param; v->vt = VT_EMPTY; return S_OK; }
static uint32_t le_HasRetVal(void *self, int32_t num, int16_t *r) { (void)self; (void)num; *r = -1; return S_OK; }
static uint32_t le_CallAsProc(void *self, int32_t num, void **params) { (void)num; (void)params; set_result(FROM_EXT(self), -1); return S_OK; }
static uint32_t le_CallAsFunc(void *self, int32_t num, VARIANT *ret, void **params)
{
    (void)num; (void)params;
    set_result(FROM_EXT(self), -1);
    ret->vt = VT_BOOL;
    ret->boolVal = 0;
    return S_OK;
}
static void *extenderVtbl[] = { le_QI, le_AddRef, le_Release, le_RegisterExtensionAs, le_GetNProps, le_FindProp, le_GetPropName,
                                le_GetPropVal, le_SetPropVal, le_IsPropReadable, le_IsPropWritable, le_GetNMethods, le_FindMethod,
                                le_GetMethodName, le_GetNParams, le_GetParamDefValue, le_HasRetVal, le_CallAsProc, le_CallAsFunc };

/* IClassFactory */
typedef struct Factory { void **vtbl; int refs; } Factory;
static uint32_t cf_QI(Factory *self, const GUID *iid, void **out)
{
    if (!memcmp(iid, &IID_IClassFactory, sizeof(GUID)) || !memcmp(iid, &IID_IUnknown, sizeof(GUID))) { *out = self; self->refs++; return S_OK; }
    *out = NULL;
    return E_NOINTERFACE;
}
static uint32_t cf_AddRef(Factory *self) { return ++self->refs; }
static uint32_t cf_Release(Factory *self) { return --self->refs; }
static uint32_t cf_CreateInstance(Factory *self, void *outer, const GUID *iid, void **out)
{
    (void)self; (void)outer;
    Driver *d = calloc(1, sizeof(Driver));
    d->initDone = initDoneVtbl;
    d->extender = extenderVtbl;
    d->values[0].vt = VT_BOOL;
    d->values[0].boolVal = 0;
    return query(d, iid, out);
}
static uint32_t cf_LockServer(Factory *self, int lock) { (void)self; (void)lock; return S_OK; }
static void *factoryVtbl[] = { cf_QI, cf_AddRef, cf_Release, cf_CreateInstance, cf_LockServer };
static Factory factory = { factoryVtbl, 1 };

uint32_t DllGetClassObject(const GUID *clsid, const GUID *iid, void **out)
{
    (void)clsid;
    return cf_QI(&factory, iid, out);
}
