/* Stands in for the kernel32 entry points Mono lacks on Linux that the jobs call:
   GetVersionEx (BelbeNix.Agent.OS.GetServicePack, run by every DataAgent). */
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
