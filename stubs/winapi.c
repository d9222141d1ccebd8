/* Stand-in for the Windows APIs that ViennaConv calls, so that Mono on Linux can run them:
 * winmm's wave-in device list (the capture devices that stubs/ffmpeg-capture stands in for),
 * kernel32's console Ctrl+C and process handles, and ntdll's process suspend and resume.
 * Built by .ci/run as libwinapi.so; ViennaConv.dll.config maps the three DLL names to it. */
#include <signal.h>
#include <stdint.h>
#include <string.h>
#include <sys/types.h>

static const char *devices[] = { "Microphone (Stand-in Audio)", "Line In (Stand-in Audio)" };

typedef struct {
    uint16_t wMid, wPid;
    uint32_t vDriverVersion;
    uint16_t szPname[32];
    uint32_t dwFormats;
    uint16_t wChannels, wReserved1;
} WAVEINCAPSW;

int waveInGetNumDevs(void) { return sizeof devices / sizeof devices[0]; }

int waveInGetDevCapsW(uintptr_t id, WAVEINCAPSW *caps, int size)
{
    if (id >= (uintptr_t)waveInGetNumDevs() || size < (int)sizeof *caps) return 2; /* MMSYSERR_BADDEVICEID */
    memset(caps, 0, sizeof *caps);
    for (int i = 0; i < 31 && devices[id][i]; i++) caps->szPname[i] = (unsigned char)devices[id][i];
    caps->wChannels = 2;
    return 0;
}

static pid_t console;

int AttachConsole(int pid) { if (kill(pid, 0) != 0) return 0; console = pid; return 1; }
int FreeConsole(void) { console = 0; return 1; }
int SetConsoleCtrlHandler(void *handler, int add) { return 1; }
int GenerateConsoleCtrlEvent(int event, int group) { return console && kill(console, SIGINT) == 0; }

intptr_t OpenProcess(int access, int inherit, int pid) { return kill(pid, 0) == 0 ? pid : 0; }
int CloseHandle(intptr_t handle) { return 1; }
int NtSuspendProcess(intptr_t handle) { return kill((pid_t)handle, SIGSTOP); }
int NtResumeProcess(intptr_t handle) { return kill((pid_t)handle, SIGCONT); }
