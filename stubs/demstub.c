/*
 * Stand-in for the Windows and driver DLLs that the library calls: user32.dll (display devices
 * and settings), Kernel32.Dll (GetNativeSystemInfo), advapi32.dll (service configuration) and the
 * adapter library PRIRETIAADL.dll. Mono's dllmap (PRIRETIA.ACE.DEM.dll.config) points them here.
 * It plays one machine, kept in the plain text file named by DEM_MACHINE (format in README.md):
 * the file is read at each call and rewritten after each change.
 */
#define _GNU_SOURCE
#include <sched.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define MAX_DEVICES 16
#define MAX_MODES 64
#define MAX_ADAPTERS 32
#define MAX_SERVICES 16
#define MAX_COMMENTS 32

#define ATTACHED_TO_DESKTOP 1
#define PRIMARY_DEVICE 4
#define ENUM_CURRENT_SETTINGS (-1)
#define ENUM_REGISTRY_SETTINGS (-2)
#define EDS_ROTATEDMODE 4
#define CDS_UPDATEREGISTRY 0x1
#define CDS_SET_PRIMARY 0x10
#define CDS_NORESET 0x10000000
#define DISP_CHANGE_SUCCESSFUL 0
#define DISP_CHANGE_FAILED (-1)
#define DISP_CHANGE_BADMODE (-2)
#define DM_POSITION 0x20
#define DM_DISPLAYORIENTATION 0x80
#define DM_BITSPERPEL 0x40000
#define DM_PELSWIDTH 0x80000
#define DM_PELSHEIGHT 0x100000
#define DM_DISPLAYFLAGS 0x200000
#define DM_DISPLAYFREQUENCY 0x400000
#define SM_REMOTESESSION 0x1000
#define PROCESSOR_ARCHITECTURE_INTEL 0
#define PROCESSOR_ARCHITECTURE_AMD64 9
#define PROCESSOR_INTEL_PENTIUM 586
#define PROCESSOR_AMD_X8664 8664
#define SERVICE_WIN32_OWN_PROCESS 0x10
#define SERVICE_NO_CHANGE 0xffffffffu

/* The display form of the Win32 DEVMODEA. */
typedef struct {
    char dmDeviceName[32];
    unsigned short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    unsigned int dmFields;
    int dmPositionX, dmPositionY;
    unsigned int dmDisplayOrientation, dmDisplayFixedOutput;
    short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    char dmFormName[32];
    unsigned short dmLogPixels;
    unsigned int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
    unsigned int dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2,
        dmPanningWidth, dmPanningHeight;
} DEVMODEA;

typedef struct {
    int cb;
    char DeviceName[32], DeviceString[128];
    int StateFlags;
    char DeviceID[128], DeviceKey[128];
} DISPLAY_DEVICEA;

/* The adapter library's adapter info, as ADLStructs.cs lays it out. */
typedef struct {
    int AdapterIndex;
    char UDID[256];
    int BusNumber, DriverNumber, FunctionNumber;
    char AdapterName[256], DisplayName[256];
    int Present, Exist;
    char DriverPath[256], DriverPathExt[256], PNPString[256];
    int OSDisplayIndex;
} ADLAdapterInfo;

typedef struct {
    unsigned short wProcessorArchitecture, wReserved;
    unsigned int dwPageSize;
    void *lpMinimumApplicationAddress, *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    unsigned int dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity;
    unsigned short wProcessorLevel, wProcessorRevision;
} SYSTEM_INFO;

typedef struct {
    unsigned int dwServiceType, dwStartType, dwErrorControl;
    char *lpBinaryPathName, *lpLoadOrderGroup;
    unsigned int dwTagId;
    char *lpDependencies, *lpServiceStartName, *lpDisplayName;
} QUERY_SERVICE_CONFIGA;

typedef struct { int w, h, bpp, freq, flags, orient, x, y; } Mode;

typedef struct {
    char name[32], desc[128], id[128], key[128];
    int state, hascur, hasreg, hasheld, heldprimary, nmodes;
    Mode cur, reg, held, modes[MAX_MODES];
} Device;

typedef struct { char name[64]; unsigned int start; } Service;

static Device devices[MAX_DEVICES];
static int ndevices;
static ADLAdapterInfo adapters[MAX_ADAPTERS];
static char adapterlines[MAX_ADAPTERS][1600];
static int nadapters;
static Service services[MAX_SERVICES];
static int nservices;
static char comments[MAX_COMMENTS][256];
static int ncomments;
static int arch64, remote;
static int scm;    /* the service control manager's handle is its address */

static void readmode(const char *s, Mode *m)
{
    memset(m, 0, sizeof *m);
    sscanf(s, "%d %d %d %d %d %d %d %d", &m->w, &m->h, &m->bpp, &m->freq, &m->flags, &m->orient, &m->x, &m->y);
}

/* Reads the machine file; returns 0 when there is none. */
static int load(void)
{
    const char *path = getenv("DEM_MACHINE");
    char line[2048], word[16];
    FILE *f;
    Device *d = NULL;

    ndevices = nadapters = nservices = ncomments = arch64 = remote = 0;
    if (!path || !(f = fopen(path, "r")))
        return 0;
    while (fgets(line, sizeof line, f)) {
        int n = 0;
        char *rest;
        line[strcspn(line, "\r\n")] = 0;
        if (sscanf(line, "%15s %n", word, &n) < 1)
            continue;
        rest = line + n;
        if (word[0] == '#') {
            if (ncomments < MAX_COMMENTS)
                snprintf(comments[ncomments++], sizeof comments[0], "%s", line);
        } else if (!strcmp(word, "arch")) {
            arch64 = (atoi(rest) == 64);
        } else if (!strcmp(word, "remote")) {
            remote = atoi(rest);
        } else if (!strcmp(word, "display") && ndevices < MAX_DEVICES) {
            d = &devices[ndevices++];
            memset(d, 0, sizeof *d);
            n = 0;
            sscanf(rest, "%31s %d %127s %127s %n", d->name, &d->state, d->id, d->key, &n);
            snprintf(d->desc, sizeof d->desc, "%s", n ? rest + n : "");
        } else if (d && !strcmp(word, "current")) {
            readmode(rest, &d->cur);
            d->hascur = 1;
        } else if (d && !strcmp(word, "registry")) {
            readmode(rest, &d->reg);
            d->hasreg = 1;
        } else if (d && !strcmp(word, "held")) {
            readmode(rest, &d->held);
            sscanf(rest, "%*d %*d %*d %*d %*d %*d %*d %*d %d", &d->heldprimary);
            d->hasheld = 1;
        } else if (d && !strcmp(word, "mode") && d->nmodes < MAX_MODES) {
            readmode(rest, &d->modes[d->nmodes++]);
        } else if (!strcmp(word, "adapter") && nadapters < MAX_ADAPTERS) {
            ADLAdapterInfo *a = &adapters[nadapters];
            snprintf(adapterlines[nadapters++], sizeof adapterlines[0], "%s", rest);
            memset(a, 0, sizeof *a);
            n = 0;
            sscanf(rest, "%d %d %d %d %d %d %d %255s %255s %255s %255s %255s %n", &a->AdapterIndex,
                   &a->BusNumber, &a->DriverNumber, &a->FunctionNumber, &a->Present, &a->Exist,
                   &a->OSDisplayIndex, a->DisplayName, a->UDID, a->PNPString, a->DriverPath,
                   a->DriverPathExt, &n);
            snprintf(a->AdapterName, sizeof a->AdapterName, "%s", n ? rest + n : "");
        } else if (!strcmp(word, "service") && nservices < MAX_SERVICES) {
            Service *s = &services[nservices++];
            sscanf(rest, "%63s %u", s->name, &s->start);
        }
    }
    fclose(f);
    return 1;
}

static void writemode(FILE *f, const char *word, const Mode *m)
{
    fprintf(f, "%s %d %d %d %d %d %d %d %d", word, m->w, m->h, m->bpp, m->freq, m->flags, m->orient, m->x, m->y);
}

static void save(void)
{
    const char *path = getenv("DEM_MACHINE");
    FILE *f = path ? fopen(path, "w") : NULL;
    int i, k;

    if (!f)
        return;
    for (i = 0; i < ncomments; i++)
        fprintf(f, "%s\n", comments[i]);
    fprintf(f, "arch %d\nremote %d\n", arch64 ? 64 : 32, remote);
    for (i = 0; i < ndevices; i++) {
        Device *d = &devices[i];
        fprintf(f, "display %s %d %s %s %s\n", d->name, d->state, d->id, d->key, d->desc);
        if (d->hascur) {
            writemode(f, "current", &d->cur);
            fputc('\n', f);
        }
        if (d->hasreg) {
            writemode(f, "registry", &d->reg);
            fputc('\n', f);
        }
        if (d->hasheld) {
            writemode(f, "held", &d->held);
            fprintf(f, " %d\n", d->heldprimary);
        }
        for (k = 0; k < d->nmodes; k++) {
            Mode *m = &d->modes[k];
            fprintf(f, "mode %d %d %d %d %d %d\n", m->w, m->h, m->bpp, m->freq, m->flags, m->orient);
        }
    }
    for (i = 0; i < nadapters; i++)
        fprintf(f, "adapter %s\n", adapterlines[i]);
    for (i = 0; i < nservices; i++)
        fprintf(f, "service %s %u\n", services[i].name, services[i].start);
    fclose(f);
}

static Device *finddevice(const char *name)
{
    int i;
    for (i = 0; name && i < ndevices; i++)
        if (!strcmp(devices[i].name, name))
            return &devices[i];
    return NULL;
}

/* Applies the held changes: size 0 detaches, any other size attaches with it as current. */
static void applyheld(void)
{
    int i, k;
    for (i = 0; i < ndevices; i++) {
        Device *d = &devices[i];
        if (!d->hasheld)
            continue;
        if (d->held.w == 0 && d->held.h == 0) {
            d->state &= ~(ATTACHED_TO_DESKTOP | PRIMARY_DEVICE);
            d->hascur = 0;
        } else {
            d->cur = d->held;
            d->hascur = 1;
            d->state |= ATTACHED_TO_DESKTOP;
        }
        if (d->heldprimary) {
            for (k = 0; k < ndevices; k++)
                devices[k].state &= ~PRIMARY_DEVICE;
            d->state |= PRIMARY_DEVICE;
        }
        d->hasheld = d->heldprimary = 0;
    }
}

int EnumDisplayDevices(const char *device, int devnum, DISPLAY_DEVICEA *dd, int flags)
{
    Device *d;
    load();
    if (device || devnum < 0 || devnum >= ndevices)
        return 0;
    d = &devices[devnum];
    snprintf(dd->DeviceName, sizeof dd->DeviceName, "%s", d->name);
    snprintf(dd->DeviceString, sizeof dd->DeviceString, "%s", d->desc);
    snprintf(dd->DeviceID, sizeof dd->DeviceID, "%s", d->id);
    snprintf(dd->DeviceKey, sizeof dd->DeviceKey, "%s", d->key);
    dd->StateFlags = d->state;
    return 1;
}

static void filldevmode(const Mode *m, DEVMODEA *dm)
{
    dm->dmFields = DM_POSITION | DM_DISPLAYORIENTATION | DM_BITSPERPEL | DM_PELSWIDTH |
                   DM_PELSHEIGHT | DM_DISPLAYFLAGS | DM_DISPLAYFREQUENCY;
    dm->dmPositionX = m->x;
    dm->dmPositionY = m->y;
    dm->dmDisplayOrientation = m->orient;
    dm->dmBitsPerPel = m->bpp;
    dm->dmPelsWidth = m->w;
    dm->dmPelsHeight = m->h;
    dm->dmDisplayFlags = m->flags;
    dm->dmDisplayFrequency = m->freq;
}

/* The current or registry settings, or mode i among those of the current orientation (of
 * every orientation with EDS_ROTATEDMODE); 0 when there is none. */
int EnumDisplaySettingsEx(const char *name, int i, DEVMODEA *dm, int flags)
{
    Device *d;
    int k, orient;
    load();
    if (!(d = finddevice(name)))
        return 0;
    if (i == ENUM_CURRENT_SETTINGS || i == ENUM_REGISTRY_SETTINGS) {
        if (!(i == ENUM_CURRENT_SETTINGS ? d->hascur : d->hasreg))
            return 0;
        filldevmode(i == ENUM_CURRENT_SETTINGS ? &d->cur : &d->reg, dm);
        return 1;
    }
    orient = d->hascur ? d->cur.orient : d->hasreg ? d->reg.orient : 0;
    for (k = 0; k < d->nmodes; k++) {
        if (((flags & EDS_ROTATEDMODE) || d->modes[k].orient == orient) && i-- == 0) {
            filldevmode(&d->modes[k], dm);
            return 1;
        }
    }
    return 0;
}

int EnumDisplaySettings(const char *name, int i, DEVMODEA *dm)
{
    return EnumDisplaySettingsEx(name, i, dm, 0);
}

/* A device's change takes the fields flagged in dmFields, is stored with CDS_UPDATEREGISTRY and
 * held with CDS_NORESET, else applied at once; no device applies what is held. */
int ChangeDisplaySettingsEx(const char *name, DEVMODEA *dm, void *hwnd, unsigned int flags, void *lparam)
{
    Device *d;
    Mode m;
    int k, listed = 0;
    load();
    if (!name) {
        applyheld();
        save();
        return DISP_CHANGE_SUCCESSFUL;
    }
    if (!(d = finddevice(name)))
        return DISP_CHANGE_FAILED;
    m = d->hasheld ? d->held : d->hascur ? d->cur : d->hasreg ? d->reg : (Mode){0};
    if (dm) {
        if (dm->dmFields & DM_POSITION) { m.x = dm->dmPositionX; m.y = dm->dmPositionY; }
        if (dm->dmFields & DM_DISPLAYORIENTATION) m.orient = dm->dmDisplayOrientation;
        if (dm->dmFields & DM_BITSPERPEL) m.bpp = dm->dmBitsPerPel;
        if (dm->dmFields & DM_PELSWIDTH) m.w = dm->dmPelsWidth;
        if (dm->dmFields & DM_PELSHEIGHT) m.h = dm->dmPelsHeight;
        if (dm->dmFields & DM_DISPLAYFLAGS) m.flags = dm->dmDisplayFlags;
        if (dm->dmFields & DM_DISPLAYFREQUENCY) m.freq = dm->dmDisplayFrequency;
    }
    for (k = 0; k < d->nmodes; k++)
        listed |= (d->modes[k].w == m.w && d->modes[k].h == m.h && d->modes[k].orient == m.orient);
    if (!listed && (m.w || m.h))
        return DISP_CHANGE_BADMODE;
    if (flags & CDS_UPDATEREGISTRY) {
        d->reg = m;
        d->hasreg = 1;
    }
    d->held = m;
    d->hasheld = 1;
    d->heldprimary |= !!(flags & CDS_SET_PRIMARY);
    if (!(flags & CDS_NORESET))
        applyheld();
    save();
    return DISP_CHANGE_SUCCESSFUL;
}

int GetSystemMetrics(int index)
{
    load();
    return index == SM_REMOTESESSION ? remote : 0;
}

/* The machine file's architecture; the page size and the processors this process may run on. */
int GetNativeSystemInfo(SYSTEM_INFO *info)
{
    cpu_set_t set;
    int i;
    load();
    memset(info, 0, sizeof *info);
    info->wProcessorArchitecture = arch64 ? PROCESSOR_ARCHITECTURE_AMD64 : PROCESSOR_ARCHITECTURE_INTEL;
    info->dwProcessorType = arch64 ? PROCESSOR_AMD_X8664 : PROCESSOR_INTEL_PENTIUM;
    info->dwPageSize = info->dwAllocationGranularity = sysconf(_SC_PAGESIZE);
    if (sched_getaffinity(0, sizeof set, &set) == 0)
        for (i = 0; i < (int)(8 * sizeof info->dwActiveProcessorMask) && i < CPU_SETSIZE; i++)
            if (CPU_ISSET(i, &set)) {
                info->dwActiveProcessorMask |= (uintptr_t)1 << i;
                info->dwNumberOfProcessors++;
            }
    return 1;
}

int ADL_Main_Control_Refresh(void)
{
    return load() ? 0 : -1;
}

int ADL_Adapter_NumberOfAdapters_Get(int *count)
{
    *count = load() ? nadapters : 0;
    return 0;
}

/* The whole buffer is cleared first: Mono reads every string in it. */
int ADL_Adapter_AdapterInfo_Get(ADLAdapterInfo *info, int size)
{
    int i;
    if (!info || size < 0)
        return -1;
    load();
    memset(info, 0, size);
    for (i = 0; i < nadapters && (i + 1) * (int)sizeof *info <= size; i++)
        info[i] = adapters[i];
    return 0;
}

void *OpenSCManager(const char *machine, const char *database, unsigned int access)
{
    return &scm;
}

static Service *findservice(const char *name)
{
    int i;
    for (i = 0; name && i < nservices; i++)
        if (!strcmp(services[i].name, name))
            return &services[i];
    return NULL;
}

/* A service handle is a copy of the service's name. */
void *OpenService(void *manager, const char *name, unsigned int access)
{
    load();
    return (manager == &scm && findservice(name)) ? strdup(name) : NULL;
}

int QueryServiceConfig(char *service, QUERY_SERVICE_CONFIGA *config, unsigned int size, unsigned int *needed)
{
    Service *s;
    char *text;
    load();
    if (!(s = findservice(service)))
        return 0;
    *needed = sizeof *config + strlen(s->name) + 2;
    if (size < *needed)
        return 0;
    memset(config, 0, sizeof *config);
    text = (char *)(config + 1);
    strcpy(text, s->name);
    config->lpDisplayName = text;
    text += strlen(text) + 1;
    *text = 0;
    config->lpBinaryPathName = config->lpLoadOrderGroup = config->lpDependencies = config->lpServiceStartName = text;
    config->dwServiceType = SERVICE_WIN32_OWN_PROCESS;
    config->dwStartType = s->start;
    return 1;
}

int ChangeServiceConfig(char *service, unsigned int type, unsigned int start, unsigned int errorcontrol,
                        const char *binary, const char *group, void *tag, const char *dependencies,
                        const char *user, const char *password, const char *displayname)
{
    Service *s;
    load();
    if (!(s = findservice(service)))
        return 0;
    if (start != SERVICE_NO_CHANGE)
        s->start = start;
    save();
    return 1;
}

int CloseServiceHandle(void *handle)
{
    if (handle != &scm)
        free(handle);
    return 1;
}
