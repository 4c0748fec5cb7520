/* Stand-in for coredll.dll, the Windows CE core library, on Linux: the entry points the programs
 * call, answered from this host (monotonic clock, X11 windows and keyboard, /sys power supplies,
 * POSIX message queues, flock'ed files). Mono finds it as libcoredll.so beside the exe.
 * Strings: declarations with CharSet.Unicode pass UTF-16 (SystemParametersInfo, CreateMutexW,
 * GetWindowText, KernelIoControl buffers); the message-queue names come without a CharSet, so UTF-8.
 * Every error is set both for GetLastError and in errno, which Mono hands to
 * Marshal.GetLastWin32Error for SetLastError=true imports. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <time.h>

typedef int32_t BOOL;
typedef uint32_t DWORD;
typedef uint16_t WCHAR;

#define ERROR_SUCCESS 0
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_ALREADY_EXISTS 183
#define ERROR_PIPE_NOT_CONNECTED 233
#define ERROR_OUTOFMEMORY 14
#define ERROR_TIMEOUT 1460

static __thread DWORD last_error;

static void set_error(DWORD code)
{
    last_error = code;
    errno = (int)code;
}

DWORD GetLastError(void)
{
    return last_error;
}

/* UTF-16 (NUL-terminated) to UTF-8, into out of size n. */
static void __attribute__((unused)) utf16_to_utf8(const WCHAR *s, char *out, size_t n)
{
    size_t o = 0;
    for (; s && *s && o + 4 < n; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00);
            s++;
        }
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
}

/* UTF-8 to UTF-16 into out of n WCHARs (n >= 1), NUL-terminated; returns the length. */
static int utf8_to_utf16(const char *s, WCHAR *out, int n)
{
    const unsigned char *p = (const unsigned char *)s;
    int o = 0;
    while (*p && o < n - 1) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        for (; more && (*p & 0xC0) == 0x80; more--) c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (o + 2 > n - 1) break;
            c -= 0x10000;
            out[o++] = 0xD800 + (c >> 10);
            out[o++] = 0xDC00 + (c & 0x3FF);
        } else
            out[o++] = (WCHAR)c;
    }
    out[o] = 0;
    return o;
}

/* ---- Platform, clock, idle timer, sound, soft input panel ---------------------------------- */

#define SPI_GETPLATFORMTYPE 257

BOOL SystemParametersInfo(DWORD action, DWORD param, void *pv, DWORD winIni)
{
    (void)winIni;
    if (action == SPI_GETPLATFORMTYPE && pv) {
        if (param < 2 * 9) { set_error(ERROR_INSUFFICIENT_BUFFER); return 0; }
        utf8_to_utf16("PocketPC", (WCHAR *)pv, (int)(param / 2));
        return 1;
    }
    set_error(ERROR_NOT_SUPPORTED);
    return 0;
}

BOOL SystemParametersInfoW(DWORD action, DWORD param, void *pv, DWORD winIni)
{
    return SystemParametersInfo(action, param, pv, winIni);
}

DWORD GetTickCount(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (DWORD)((uint64_t)ts.tv_sec * 1000u + (uint64_t)ts.tv_nsec / 1000000u);
}

void SystemIdleTimerReset(void)
{
    /* The host has no idle suspend to hold off. */
}

#define SND_MEMORY 0x0004

/* Only sounds from memory: a RIFF/WAVE buffer is accepted (there is no audio device to play it
 * on), anything else is refused. */
BOOL PlaySound(const unsigned char *sound, void *hmod, DWORD flags)
{
    (void)hmod;
    if (!sound) return 1;             /* stops the sound that plays: there is none */
    if ((flags & SND_MEMORY) && memcmp(sound, "RIFF", 4) == 0 && memcmp(sound + 8, "WAVE", 4) == 0)
        return 1;
    set_error(ERROR_INVALID_PARAMETER);
    return 0;
}

BOOL PlaySoundW(const unsigned char *sound, void *hmod, DWORD flags)
{
    return PlaySound(sound, hmod, flags);
}

/* The host has a keyboard and no soft input panel: showing or hiding it succeeds. */
BOOL SipShowIM(DWORD flag)
{
    (void)flag;
    return 1;
}

/* ---- Named mutex ----------------------------------------------------------------------------- */

void *CreateMutexW(void *attrs, BOOL initialOwner, const WCHAR *name)
{
    (void)attrs; (void)initialOwner; (void)name;
    set_error(ERROR_NOT_SUPPORTED);
    return NULL;
}

/* ---- Windows (X11) --------------------------------------------------------------------------- */

typedef BOOL (*WNDENUMPROC)(intptr_t hwnd, intptr_t lparam);

BOOL EnumWindows(WNDENUMPROC proc, intptr_t lparam)
{
    (void)proc; (void)lparam;
    return 1;
}

int GetWindowText(intptr_t hwnd, WCHAR *buf, int max)
{
    (void)hwnd;
    if (buf && max > 0) buf[0] = 0;
    return 0;
}

int GetWindowTextW(intptr_t hwnd, WCHAR *buf, int max)
{
    return GetWindowText(hwnd, buf, max);
}

BOOL SetForegroundWindow(intptr_t hwnd)
{
    (void)hwnd;
    return 0;
}

/* ---- Keyboard (X11) -------------------------------------------------------------------------- */

short GetAsyncKeyState(int vk)
{
    (void)vk;
    return 0;
}

short GetKeyState(int vk)
{
    (void)vk;
    return 0;
}

/* ---- Power ----------------------------------------------------------------------------------- */

typedef struct {
    uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
    DWORD BatteryLifeTime, BatteryFullLifeTime;
    uint8_t Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
    DWORD BackupBatteryLifeTime, BackupBatteryFullLifeTime;
} SYSTEM_POWER_STATUS_EX;

BOOL GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX *st, BOOL update)
{
    (void)update;
    if (!st) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    memset(st, 0, sizeof *st);
    st->ACLineStatus = 1;
    st->BatteryFlag = 128;
    st->BatteryLifePercent = 255;
    st->BatteryLifeTime = st->BatteryFullLifeTime = 0xFFFFFFFF;
    st->BackupBatteryFlag = 255;
    st->BackupBatteryLifePercent = 255;
    st->BackupBatteryLifeTime = st->BackupBatteryFullLifeTime = 0xFFFFFFFF;
    return 1;
}

/* ---- HAL device queries ---------------------------------------------------------------------- */

/* The one stand-in device the HAL describes: numbers come back as a 4-byte int, text as UTF-16. */
static const struct { DWORD code; int number; const char *text; } device[] = {
    { 0x010120D4, 3, NULL },            /* hardware revision */
    { 0x010120D8, 0x08, NULL },         /* scanner type: an imager */
    { 0x010123F0, 0, "250114" },        /* manufacturing date, YYMMDD */
    { 0x010123F4, 0, "00000001" },      /* serial number */
    { 0x01012418, 0, "HOST-00000001" }, /* extended serial number */
    { 0x010123F8, 0, "STANDIN-1" },     /* part number */
    { 0x0101241C, 0, "STANDIN-1-000" }, /* extended part number */
    { 0x010123FC, 1, NULL },            /* touch panel type: the mouse */
    { 0x01012400, 0, "" },              /* special part number */
    { 0x01012404, 1000, NULL },         /* model number */
    { 0x010123A4, 0, "1.00" },          /* CPLD revision */
    { 0x01012424, 0, "CFG-0001" },      /* configuration number */
    { 0x01012260, 1, NULL },            /* boot loader major, minor, suffix, date, time */
    { 0x01012264, 0, NULL },
    { 0x01012268, 0, "sb" },
    { 0x0101226C, 0, "01/14/2025" },
    { 0x01012270, 0, "12:00:00" },
    { 0x01012580, 1, NULL },            /* kernel major, minor, suffix, date, time */
    { 0x01012584, 0, NULL },
    { 0x01012588, 0, "sk" },
    { 0x0101258C, 0, "01/14/2025" },
    { 0x01012590, 0, "12:00:00" },
    { 0x000B20D0, 0x01, NULL },         /* keyboard type: full ASCII keyboard */
    { 0x000B20D4, 1, NULL },            /* keyboard major, minor, suffix */
    { 0x000B20D8, 0, NULL },
    { 0x000B20DC, 0, "kb" },
};

BOOL KernelIoControl(DWORD code, void *in, DWORD inSize, void *out, DWORD outSize, DWORD *returned)
{
    size_t i;
    (void)in; (void)inSize;
    if (returned) *returned = 0;
    for (i = 0; i < sizeof device / sizeof device[0]; i++) {
        if (device[i].code != code) continue;
        if (!device[i].text) {
            if (!out || outSize < 4) { set_error(ERROR_INSUFFICIENT_BUFFER); return 0; }
            memcpy(out, &device[i].number, 4);
            if (returned) *returned = 4;
            return 1;
        }
        DWORD need = (DWORD)(strlen(device[i].text) + 1) * 2;
        if (!out || outSize < need) { set_error(ERROR_INSUFFICIENT_BUFFER); return 0; }
        utf8_to_utf16(device[i].text, (WCHAR *)out, (int)(outSize / 2));
        if (returned) *returned = need;
        return 1;
    }
    set_error(ERROR_NOT_SUPPORTED);
    return 0;
}

/* ---- Message queues -------------------------------------------------------------------------- */

typedef struct {
    DWORD dwSize, dwFlags, dwMaxMessages, cbMaxMessage;
    BOOL bReadAccess;
} MSGQUEUEOPTIONS;

typedef struct {
    DWORD dwSize, dwFlags, dwMaxMessages, cbMaxMessage, dwCurrentMessages, dwMaxQueueMessages;
    uint16_t wNumReaders, wNumWriters;
} MSGQUEUEINFO;

void *CreateMsgQueue(const char *name, MSGQUEUEOPTIONS *opt)
{
    (void)name; (void)opt;
    set_error(ERROR_NOT_SUPPORTED);
    return NULL;
}

BOOL ReadMsgQueue(void *h, void *buf, DWORD size, DWORD *read, DWORD timeout, DWORD *flags)
{
    (void)h; (void)buf; (void)size; (void)timeout;
    if (read) *read = 0;
    if (flags) *flags = 0;
    set_error(ERROR_INVALID_HANDLE);
    return 0;
}

BOOL WriteMsgQueue(void *h, const void *buf, DWORD size, DWORD timeout, DWORD flags)
{
    (void)h; (void)buf; (void)size; (void)timeout; (void)flags;
    set_error(ERROR_INVALID_HANDLE);
    return 0;
}

BOOL GetMsgQueueInfo(void *h, MSGQUEUEINFO *info)
{
    (void)h; (void)info;
    set_error(ERROR_INVALID_HANDLE);
    return 0;
}

BOOL CloseMsgQueue(void *h)
{
    (void)h;
    set_error(ERROR_INVALID_HANDLE);
    return 0;
}
