/* Stands in for the kernel32 entry points Mono lacks on Linux that the jobs call:
   GetVersionEx (BelbeNix.Agent.OS.GetServicePack, run by every DataAgent), the file-mapping
   calls that pass the MetaStock library its key, and LoadLibrary/GetProcAddress, with which
   BelbeNix.BullScript.MSX.MsxDll loads an external function DLL. */
#include <string.h>

typedef struct {
    int dwOSVersionInfoSize;
    int dwMajorVersion;
    int dwMinorVersion;
    int dwBuildNumber;
    int dwPlatformId;
    char szCSDVersion[2];   /* the caller's buffer is longer; only its first character is set */
} OSVERSIONINFO_HEAD;

/* Reports Windows NT 6.2 (build 9200) with no service pack, what Windows gives a program that
   declares no newer version. */
short GetVersionEx(OSVERSIONINFO_HEAD *info)
{
    info->dwMajorVersion = 6;
    info->dwMinorVersion = 2;
    info->dwBuildNumber = 9200;
    info->dwPlatformId = 2;
    memset(info->szCSDVersion, 0, sizeof info->szCSDVersion);
    return 1;
}

/* The named memory block MSFLApis.InitMSFL hands the MetaStock library key through
   (CreateFileMappingA on no file, MapViewOfFile, UnmapViewOfFile): plain process memory here. */
#include <stdlib.h>

typedef struct { char name[64]; void *block; } MAPPING;
static MAPPING mappings[16];

void *CreateFileMappingA(unsigned int file, void *attributes, int protect, int sizeHigh, int sizeLow, const char *name)
{
    for (int i = 0; i < 16; i++) {
        if (mappings[i].block && name && strcmp(mappings[i].name, name) == 0) return &mappings[i];
        if (!mappings[i].block) {
            mappings[i].block = calloc(1, sizeLow > 0 ? sizeLow : 1);
            strncpy(mappings[i].name, name ? name : "", sizeof mappings[i].name - 1);
            return &mappings[i];
        }
    }
    return 0;
}

void *MapViewOfFile(void *mapping, int access, int offsetHigh, int offsetLow, int bytes)
{
    return mapping ? ((MAPPING *)mapping)->block : 0;
}

int UnmapViewOfFile(void *address)
{
    return 1;
}

/* The error mode is only kept: there are no system error boxes to suppress here. Returns the
   previous mode, as Windows does. */
static unsigned int error_mode;

unsigned int SetErrorMode(unsigned int mode)
{
    unsigned int previous = error_mode;
    error_mode = mode;
    return previous;
}

/* The pseudo handle Windows gives for "this process". */
void *GetCurrentProcess(void)
{
    return (void *)-1;
}

/* The working set is the kernel's to manage here; the request is accepted. */
int SetProcessWorkingSetSize(void *process, int minimum, int maximum)
{
    (void)process; (void)minimum; (void)maximum;
    return 1;
}

/* An external function DLL here is a shared library of this system (named .dll): LoadLibrary
   opens the file MsxDll names with dlopen, GetProcAddress looks an entry up with dlsym. */
#include <dlfcn.h>

void *LoadLibrary(const char *file)
{
    return dlopen(file, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}
