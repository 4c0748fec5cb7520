/* Stand-in for coredll.dll, the Windows CE core library, on Linux: the entry points the programs
 * call, answered from this host (monotonic clock, X11 windows and keyboard, /sys power supplies,
 * POSIX message queues, flock'ed files). Mono finds it as libcoredll.so beside the exe.
 * Named mutexes and message queues are shared by every process on the host through lock files in
 * /tmp/coredll. Strings: declarations with CharSet.Unicode pass UTF-16 (SystemParametersInfo, CreateMutexW,
 * GetWindowText, KernelIoControl buffers); the message-queue names come without a CharSet, so UTF-8.
 * Every error is set both for GetLastError and in errno, which Mono hands to
 * Marshal.GetLastWin32Error for SetLastError=true imports. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <time.h>
#include <stdio.h>
#include <unistd.h>
#include <fcntl.h>
#include <dirent.h>
#include <pthread.h>
#include <mqueue.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/XKBlib.h>
#include <X11/keysym.h>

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
static void utf16_to_utf8(const WCHAR *s, char *out, size_t n)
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

/* ---- Handles and lock files ------------------------------------------------------------------ */

/* Handles are small numbers into one table, so they survive being held in an int or an IntPtr. */
enum { H_MUTEX = 1, H_MSGQ = 2 };
#define MAX_HANDLES 1024
static void *handles[MAX_HANDLES];
static int handle_kind[MAX_HANDLES];
static pthread_mutex_t table_lock = PTHREAD_MUTEX_INITIALIZER;

static void *new_handle(int kind, void *obj)
{
    static int next;
    int i, n;
    pthread_mutex_lock(&table_lock);
    /* A closed handle's number is taken again only after all the others, as late as possible. */
    for (n = 0, i = next; n < MAX_HANDLES && handles[i]; n++) i = (i + 1) % MAX_HANDLES;
    if (n < MAX_HANDLES) { handles[i] = obj; handle_kind[i] = kind; next = (i + 1) % MAX_HANDLES; }
    pthread_mutex_unlock(&table_lock);
    return n < MAX_HANDLES ? (void *)(intptr_t)(0x100 + 4 * i) : NULL;
}

static void *get_handle(void *h, int kind)
{
    intptr_t i = ((intptr_t)h - 0x100) / 4;
    void *obj = NULL;
    if ((intptr_t)h < 0x100 || ((intptr_t)h & 3) || i >= MAX_HANDLES) return NULL;
    pthread_mutex_lock(&table_lock);
    if (handle_kind[i] == kind) obj = handles[i];
    pthread_mutex_unlock(&table_lock);
    return obj;
}

static void drop_handle(void *h)
{
    intptr_t i = ((intptr_t)h - 0x100) / 4;
    pthread_mutex_lock(&table_lock);
    handles[i] = NULL;
    handle_kind[i] = 0;
    pthread_mutex_unlock(&table_lock);
}

/* Named objects live as files in one folder that every process on the host shares. */
#define LOCK_DIR "/tmp/coredll"

/* A name made safe for a file name and a POSIX queue name. */
static void object_key(const char *name, char *key, size_t n)
{
    size_t i;
    for (i = 0; name[i] && i + 1 < n; i++)
        key[i] = (name[i] == '/' || name[i] == '.' || name[i] == '\\') ? '_' : name[i];
    key[i] = 0;
}

static int open_lock(const char *key, const char *suffix)
{
    char path[512];
    if (mkdir(LOCK_DIR, 01777) == 0) chmod(LOCK_DIR, 01777);
    snprintf(path, sizeof path, LOCK_DIR "/%s%s", key, suffix);
    return open(path, O_RDONLY | O_CREAT | O_CLOEXEC, 0666);
}

/* The guard serialises the steps that create, count and close one named object across processes. */
static int guard_enter(const char *key)
{
    char path[512];
    struct stat a, b;
    int fd;
    snprintf(path, sizeof path, LOCK_DIR "/%s.guard", key);
    for (;;) {
        if ((fd = open_lock(key, ".guard")) < 0) return -1;
        while (flock(fd, LOCK_EX) < 0 && errno == EINTR) ;
        /* The guard of an object just removed is removed too: then take the new one. */
        if (fstat(fd, &a) == 0 && stat(path, &b) == 0 && a.st_ino == b.st_ino) return fd;
        close(fd);
    }
}

/* Inside the guard: the files of a named queue that is gone. */
static void remove_files(const char *key)
{
    char path[512];
    snprintf(path, sizeof path, LOCK_DIR "/%s.users", key);
    unlink(path);
    snprintf(path, sizeof path, LOCK_DIR "/%s.guard", key);
    unlink(path);
}

static void guard_leave(int fd)
{
    if (fd >= 0) close(fd);
}

/* True when no other open file holds a lock on the file of key+suffix. */
static int lock_is_free(const char *key, const char *suffix)
{
    int fd = open_lock(key, suffix), free_ = 0;
    if (fd >= 0) { free_ = flock(fd, LOCK_EX | LOCK_NB) == 0; close(fd); }
    return free_;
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

/* Each handle to a named mutex holds a shared flock on the file named after it; the mutex exists
 * while any process holds one. Ownership is not tracked: the callers only ask whether it exists. */
void *CreateMutexW(void *attrs, BOOL initialOwner, const WCHAR *name)
{
    char utf8[256], key[256];
    int guard, fd = -1;
    DWORD err = ERROR_SUCCESS;
    void *h;
    (void)attrs; (void)initialOwner;
    if (name && *name) {
        utf16_to_utf8(name, utf8, sizeof utf8);
        object_key(utf8, key + 6, sizeof key - 6);
        memcpy(key, "mutex-", 6);
        guard = guard_enter(key);
        if (!lock_is_free(key, ""))
            err = ERROR_ALREADY_EXISTS;
        fd = open_lock(key, "");
        if (fd >= 0) flock(fd, LOCK_SH);
        guard_leave(guard);
        if (fd < 0) { set_error(ERROR_ACCESS_DENIED); return NULL; }
    }
    h = new_handle(H_MUTEX, (void *)(intptr_t)(fd + 1));
    if (!h) { if (fd >= 0) close(fd); set_error(ERROR_OUTOFMEMORY); return NULL; }
    set_error(err);
    return h;
}

/* ---- X11: windows and keyboard ---------------------------------------------------------------- */

/* One connection of our own to the display the program shows on. Window handles are X11 window ids
 * of top-level client windows. */
static Display *dpy;
static pthread_mutex_t x_lock = PTHREAD_MUTEX_INITIALIZER;
static XErrorHandler old_handler;

static int ignore_x_error(Display *d, XErrorEvent *e)
{
    (void)d; (void)e;
    return 0;
}

/* Takes the display (NULL without one); X errors on a window that went away are ignored meanwhile. */
static Display *x_enter(void)
{
    pthread_mutex_lock(&x_lock);
    if (!dpy) dpy = XOpenDisplay(NULL);
    if (!dpy) { pthread_mutex_unlock(&x_lock); return NULL; }
    old_handler = XSetErrorHandler(ignore_x_error);
    return dpy;
}

static void x_leave(void)
{
    XSync(dpy, False);
    XSetErrorHandler(old_handler);
    pthread_mutex_unlock(&x_lock);
}

/* WM_STATE of a window: -1 without one (no window manager manages it). */
static long wm_state(Window w)
{
    Atom type;
    int format;
    unsigned long n, after;
    unsigned char *data = NULL;
    long state = -1;
    Atom WM_STATE = XInternAtom(dpy, "WM_STATE", False);
    if (XGetWindowProperty(dpy, w, WM_STATE, 0, 2, False, WM_STATE, &type, &format, &n, &after, &data) == Success
        && data && n > 0 && format == 32)
        state = ((long *)data)[0];
    if (data) XFree(data);
    return state;
}

/* The client window inside a window manager's frame, else the window itself. */
static Window client_of(Window w, int depth)
{
    Window root, parent, *kids = NULL, found = 0;
    unsigned int n, i;
    if (wm_state(w) >= 0 || depth == 0) return w;
    if (XQueryTree(dpy, w, &root, &parent, &kids, &n)) {
        for (i = 0; i < n && !found; i++) {
            Window c = client_of(kids[i], depth - 1);
            if (wm_state(c) >= 0) found = c;
        }
        if (kids) XFree(kids);
    }
    return found ? found : w;
}

/* The title, UTF-8 from _NET_WM_NAME, else WM_NAME. Free with free(). */
static char *window_title(Window w)
{
    Atom type;
    int format;
    unsigned long n, after;
    unsigned char *data = NULL;
    char *title = NULL, *name = NULL;
    if (XGetWindowProperty(dpy, w, XInternAtom(dpy, "_NET_WM_NAME", False), 0, 4096, False,
                           XInternAtom(dpy, "UTF8_STRING", False), &type, &format, &n, &after, &data) == Success
        && data && format == 8)
        title = strndup((char *)data, n);
    if (data) XFree(data);
    if (!title && XFetchName(dpy, w, &name) && name) {
        title = strdup(name);
        XFree(name);
    }
    return title;
}

typedef BOOL (*WNDENUMPROC)(intptr_t hwnd, intptr_t lparam);

/* The shown (or minimised) top-level windows, topmost first; the callback goes on while it
 * returns non-zero. */
BOOL EnumWindows(WNDENUMPROC proc, intptr_t lparam)
{
    Window root, parent, *kids = NULL, *list = NULL;
    unsigned int n = 0, i, count = 0;
    XWindowAttributes wa;
    if (!proc) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    if (x_enter()) {
        if (XQueryTree(dpy, DefaultRootWindow(dpy), &root, &parent, &kids, &n) && n
            && (list = malloc(n * sizeof *list))) {
            for (i = n; i-- > 0;) {
                Window c = client_of(kids[i], 3);
                if ((XGetWindowAttributes(dpy, kids[i], &wa) && wa.map_state == IsViewable) || wm_state(c) == IconicState)
                    list[count++] = c;
            }
        }
        if (kids) XFree(kids);
        x_leave();
    }
    /* The callbacks run outside the lock: they call back in here. */
    for (i = 0; i < count && proc((intptr_t)list[i], lparam); i++) ;
    free(list);
    return 1;
}

int GetWindowText(intptr_t hwnd, WCHAR *buf, int max)
{
    char *title = NULL;
    int len = 0;
    if (!buf || max <= 0) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    buf[0] = 0;
    if (x_enter()) {
        title = window_title((Window)hwnd);
        x_leave();
    }
    if (title) len = utf8_to_utf16(title, buf, max);
    free(title);
    return len;
}

int GetWindowTextW(intptr_t hwnd, WCHAR *buf, int max)
{
    return GetWindowText(hwnd, buf, max);
}

/* Raises the window and gives it the focus; a window manager is asked to activate it. */
BOOL SetForegroundWindow(intptr_t hwnd)
{
    Window w = (Window)hwnd;
    XWindowAttributes wa;
    XEvent ev;
    BOOL ok = 0;
    if (!x_enter()) { set_error(ERROR_INVALID_HANDLE); return 0; }
    if (XGetWindowAttributes(dpy, w, &wa)) {
        memset(&ev, 0, sizeof ev);
        ev.xclient.type = ClientMessage;
        ev.xclient.window = w;
        ev.xclient.message_type = XInternAtom(dpy, "_NET_ACTIVE_WINDOW", False);
        ev.xclient.format = 32;
        ev.xclient.data.l[0] = 2;
        ev.xclient.data.l[1] = CurrentTime;
        XSendEvent(dpy, DefaultRootWindow(dpy), False, SubstructureRedirectMask | SubstructureNotifyMask, &ev);
        if (wa.map_state != IsViewable) XMapRaised(dpy, w);
        else {
            XRaiseWindow(dpy, w);
            XSetInputFocus(dpy, w, RevertToParent, CurrentTime);
        }
        ok = 1;
    }
    x_leave();
    if (!ok) set_error(ERROR_INVALID_HANDLE);
    return ok;
}

#define VK_CAPITAL 0x14
#define VK_NUMLOCK 0x90
#define VK_SCAN_TRIGGER 0xC1

/* Whether the key with that keysym is down now. */
static int key_down(KeySym sym)
{
    char keys[32];
    KeyCode code = XKeysymToKeycode(dpy, sym);
    return code && XQueryKeymap(dpy, keys) && (keys[code / 8] & (1 << (code % 8)));
}

/* Whether the keyboard indicator of that name is lit. */
static int indicator_on(const char *name)
{
    Bool on = False;
    XkbGetNamedIndicator(dpy, XInternAtom(dpy, name, False), NULL, &on, NULL, NULL);
    return on == True;
}

/* Bit 15: the key is down; bit 0 (GetKeyState): the lock is on. The scan trigger is F12. */
static short key_state(int vk, int toggles)
{
    short state = 0;
    if (!x_enter()) return 0;
    switch (vk) {
    case VK_SCAN_TRIGGER:
        if (key_down(XK_F12)) state |= (short)0x8000;
        break;
    case VK_CAPITAL:
        if (key_down(XK_Caps_Lock)) state |= (short)0x8000;
        if (toggles && indicator_on("Caps Lock")) state |= 1;
        break;
    case VK_NUMLOCK:
        if (key_down(XK_Num_Lock)) state |= (short)0x8000;
        if (toggles && indicator_on("Num Lock")) state |= 1;
        break;
    }
    x_leave();
    return state;
}

short GetAsyncKeyState(int vk)
{
    return key_state(vk, 0);
}

short GetKeyState(int vk)
{
    return key_state(vk, 1);
}

/* ---- Power ----------------------------------------------------------------------------------- */

typedef struct {
    uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
    DWORD BatteryLifeTime, BatteryFullLifeTime;
    uint8_t Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
    DWORD BackupBatteryLifeTime, BackupBatteryFullLifeTime;
} SYSTEM_POWER_STATUS_EX;

#ifndef POWER_SUPPLY_DIR
#define POWER_SUPPLY_DIR "/sys/class/power_supply"
#endif

/* One line of POWER_SUPPLY_DIR/<supply>/<file>, without the line end; empty when missing. */
static void supply_read(const char *supply, const char *file, char *out, size_t n)
{
    char path[512];
    FILE *f;
    out[0] = 0;
    snprintf(path, sizeof path, POWER_SUPPLY_DIR "/%s/%s", supply, file);
    if ((f = fopen(path, "r"))) {
        if (!fgets(out, (int)n, f)) out[0] = 0;
        fclose(f);
    }
    out[strcspn(out, "\n")] = 0;
}

/* From the host's power supplies: mains online, the first system battery's charge and state.
 * Without a battery: AC online and "no system battery". */
BOOL GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX *st, BOOL update)
{
    char v[64], energy[64], power[64];
    int mains = 0, mainsOnline = 0, battery = 0, discharging = 0;
    struct dirent *e;
    DIR *d;
    (void)update;
    if (!st) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    memset(st, 0, sizeof *st);
    st->BatteryFlag = 128;                    /* no system battery */
    st->BatteryLifePercent = 255;
    st->BatteryLifeTime = st->BatteryFullLifeTime = 0xFFFFFFFF;
    st->BackupBatteryFlag = 255;              /* unknown */
    st->BackupBatteryLifePercent = 255;
    st->BackupBatteryLifeTime = st->BackupBatteryFullLifeTime = 0xFFFFFFFF;
    if ((d = opendir(POWER_SUPPLY_DIR))) {
        while ((e = readdir(d))) {
            if (e->d_name[0] == '.') continue;
            supply_read(e->d_name, "type", v, sizeof v);
            if (!strcmp(v, "Mains") || !strncmp(v, "USB", 3)) {
                mains = 1;
                supply_read(e->d_name, "online", v, sizeof v);
                if (atoi(v) == 1) mainsOnline = 1;
            } else if (!strcmp(v, "Battery") && !battery) {
                supply_read(e->d_name, "scope", v, sizeof v);
                if (!strcmp(v, "Device")) continue;   /* a mouse's or a pen's own battery */
                battery = 1;
                supply_read(e->d_name, "capacity", v, sizeof v);
                if (*v) {
                    int pct = atoi(v);
                    st->BatteryLifePercent = (uint8_t)(pct < 0 ? 0 : pct > 100 ? 100 : pct);
                    st->BatteryFlag = pct > 66 ? 1 : pct < 5 ? 4 : pct < 33 ? 2 : 0;
                } else
                    st->BatteryFlag = 0;
                supply_read(e->d_name, "status", v, sizeof v);
                if (!strcmp(v, "Charging")) st->BatteryFlag |= 8;
                discharging = !strcmp(v, "Discharging");
                supply_read(e->d_name, "energy_now", energy, sizeof energy);
                supply_read(e->d_name, "power_now", power, sizeof power);
                if (discharging && atol(power) > 0)
                    st->BatteryLifeTime = (DWORD)(atoll(energy) * 3600 / atoll(power));
                supply_read(e->d_name, "energy_full", energy, sizeof energy);
                if (discharging && atol(power) > 0)
                    st->BatteryFullLifeTime = (DWORD)(atoll(energy) * 3600 / atoll(power));
            }
        }
        closedir(d);
    }
    st->ACLineStatus = mains ? mainsOnline : battery ? !discharging : 1;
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

#define MSGQUEUE_NOPRECOMMIT 1
#define MSGQUEUE_ALLOW_BROKEN 2
#define MSGQUEUE_MSGALERT 1
#define INFINITE 0xFFFFFFFFu

/* A queue named N is the POSIX queue /coredll-N. Every handle holds a shared flock on N.users;
 * each process with a read (write) handle holds a shared flock on N.r.<pid> (N.w.<pid>), which is
 * how readers and writers are counted. The last handle closed removes the queue. */
typedef struct {
    mqd_t mq;
    char key[200];
    int read;             /* read role, else write role */
    DWORD flags, maxMessages, cbMaxMessage, highWater;
    int usersFd;
} msgq_t;

/* The role files this process holds, one per queue name and role, counted by handle. */
typedef struct role { struct role *next; char key[200]; int read, fd, refs; } role_t;
static role_t *roles;
static pthread_mutex_t roles_lock = PTHREAD_MUTEX_INITIALIZER;

static void role_take(const char *key, int read)
{
    role_t *r;
    char suffix[32];
    pthread_mutex_lock(&roles_lock);
    for (r = roles; r && (r->read != read || strcmp(r->key, key)); r = r->next) ;
    if (!r && (r = calloc(1, sizeof *r))) {
        snprintf(suffix, sizeof suffix, ".%c.%d", read ? 'r' : 'w', (int)getpid());
        strcpy(r->key, key);
        r->read = read;
        r->fd = open_lock(key, suffix);
        if (r->fd >= 0) flock(r->fd, LOCK_SH);
        r->next = roles;
        roles = r;
    }
    if (r) r->refs++;
    pthread_mutex_unlock(&roles_lock);
}

static void role_release(const char *key, int read)
{
    role_t **p, *r;
    char path[512];
    pthread_mutex_lock(&roles_lock);
    for (p = &roles; *p && ((*p)->read != read || strcmp((*p)->key, key)); p = &(*p)->next) ;
    if ((r = *p) && --r->refs == 0) {
        *p = r->next;
        snprintf(path, sizeof path, LOCK_DIR "/%s.%c.%d", key, read ? 'r' : 'w', (int)getpid());
        unlink(path);
        if (r->fd >= 0) close(r->fd);
        free(r);
    }
    pthread_mutex_unlock(&roles_lock);
}

/* The processes holding a read (write) handle to the queue; files of processes gone are removed.
 * Called inside the guard. */
static int role_count(const char *key, int read)
{
    char prefix[220], path[512];
    struct dirent *e;
    DIR *d = opendir(LOCK_DIR);
    int n = 0, fd;
    size_t len = (size_t)snprintf(prefix, sizeof prefix, "%s.%c.", key, read ? 'r' : 'w');
    if (!d) return 0;
    while ((e = readdir(d))) {
        if (strncmp(e->d_name, prefix, len)) continue;
        snprintf(path, sizeof path, LOCK_DIR "/%s", e->d_name);
        if ((fd = open(path, O_RDONLY | O_CLOEXEC)) < 0) continue;
        if (flock(fd, LOCK_EX | LOCK_NB) < 0) n++;
        else unlink(path);
        close(fd);
    }
    closedir(d);
    return n;
}

static int counterpart_count(msgq_t *q)
{
    int guard = guard_enter(q->key), n = role_count(q->key, !q->read);
    guard_leave(guard);
    return n;
}

static long proc_limit(const char *file, long fallback)
{
    char path[128];
    long v = fallback;
    FILE *f;
    snprintf(path, sizeof path, "/proc/sys/fs/mqueue/%s", file);
    if ((f = fopen(path, "r"))) { if (fscanf(f, "%ld", &v) != 1) v = fallback; fclose(f); }
    return v;
}

static void deadline(struct timespec *ts, DWORD ms)
{
    clock_gettime(CLOCK_REALTIME, ts);
    ts->tv_sec += ms / 1000;
    ts->tv_nsec += (long)(ms % 1000) * 1000000L;
    if (ts->tv_nsec >= 1000000000L) { ts->tv_sec++; ts->tv_nsec -= 1000000000L; }
}

/* Queues whose every handle was held by processes that are gone are removed, as Windows CE removes
 * a queue with its last handle: left over, they would use up the host's queue memory. */
static void remove_orphans(void)
{
    char key[256], path[512];
    struct dirent *e;
    DIR *d = opendir(LOCK_DIR);
    size_t len;
    int guard;
    if (!d) return;
    while ((e = readdir(d))) {
        len = strlen(e->d_name);
        if (len < 7 || len - 6 >= sizeof key || strcmp(e->d_name + len - 6, ".users")) continue;
        memcpy(key, e->d_name, len - 6);
        key[len - 6] = 0;
        guard = guard_enter(key);
        if (lock_is_free(key, ".users")) {
            snprintf(path, sizeof path, "/coredll-%s", key);
            mq_unlink(path);
            role_count(key, 1);
            role_count(key, 0);
            remove_files(key);
        }
        guard_leave(guard);
    }
    closedir(d);
}

void *CreateMsgQueue(const char *name, MSGQUEUEOPTIONS *opt)
{
    static int unnamed;
    char qname[256];
    struct mq_attr attr;
    msgq_t *q;
    int guard;
    void *h;
    if (!opt || opt->cbMaxMessage == 0) { set_error(ERROR_INVALID_PARAMETER); return NULL; }
    if (!(q = calloc(1, sizeof *q))) { set_error(ERROR_OUTOFMEMORY); return NULL; }
    if (name && *name)
        object_key(name, q->key, sizeof q->key);
    else
        snprintf(q->key, sizeof q->key, "unnamed-%d-%d", (int)getpid(), __sync_fetch_and_add(&unnamed, 1));
    q->read = opt->bReadAccess != 0;
    q->flags = opt->dwFlags;
    q->maxMessages = opt->dwMaxMessages;
    q->cbMaxMessage = opt->cbMaxMessage;
    snprintf(qname, sizeof qname, "/coredll-%s", q->key);

    remove_orphans();
    guard = guard_enter(q->key);
    /* No handle anywhere: what is left of an earlier queue of that name is gone. */
    if (lock_is_free(q->key, ".users"))
        mq_unlink(qname);
    memset(&attr, 0, sizeof attr);
    attr.mq_maxmsg = q->maxMessages ? (long)q->maxMessages : proc_limit("msg_max", 10);
    attr.mq_msgsize = (long)q->cbMaxMessage;
    q->mq = mq_open(qname, O_RDWR | O_CREAT | O_CLOEXEC, 0666, &attr);
    if (q->mq == (mqd_t)-1 && errno == EINVAL && !q->maxMessages) {
        attr.mq_maxmsg = 10;
        q->mq = mq_open(qname, O_RDWR | O_CREAT | O_CLOEXEC, 0666, &attr);
    }
    if (q->mq == (mqd_t)-1) {
        DWORD err = errno == EINVAL ? ERROR_INVALID_PARAMETER : ERROR_OUTOFMEMORY;
        guard_leave(guard);
        free(q);
        set_error(err);
        return NULL;
    }
    q->usersFd = open_lock(q->key, ".users");
    if (q->usersFd >= 0) flock(q->usersFd, LOCK_SH);
    role_take(q->key, q->read);
    guard_leave(guard);
    if (!(h = new_handle(H_MSGQ, q))) {
        mq_close(q->mq);
        role_release(q->key, q->read);
        if (q->usersFd >= 0) close(q->usersFd);
        free(q);
        set_error(ERROR_OUTOFMEMORY);
        return NULL;
    }
    return h;
}

BOOL ReadMsgQueue(void *h, void *buf, DWORD size, DWORD *read, DWORD timeout, DWORD *flags)
{
    msgq_t *q = get_handle(h, H_MSGQ);
    struct mq_attr attr;
    struct timespec ts;
    unsigned prio = 0;
    ssize_t n;
    char *tmp;
    if (read) *read = 0;
    if (flags) *flags = 0;
    if (!q) { set_error(ERROR_INVALID_HANDLE); return 0; }
    if (!q->read) { set_error(ERROR_ACCESS_DENIED); return 0; }
    if (mq_getattr(q->mq, &attr) < 0) { set_error(ERROR_INVALID_HANDLE); return 0; }
    if (!(q->flags & MSGQUEUE_ALLOW_BROKEN) && attr.mq_curmsgs == 0 && counterpart_count(q) == 0) {
        set_error(ERROR_PIPE_NOT_CONNECTED);
        return 0;
    }
    if (!(tmp = malloc((size_t)attr.mq_msgsize))) { set_error(ERROR_OUTOFMEMORY); return 0; }
    deadline(&ts, timeout == INFINITE ? 0 : timeout);
    do
        n = timeout == INFINITE ? mq_receive(q->mq, tmp, (size_t)attr.mq_msgsize, &prio)
                                : mq_timedreceive(q->mq, tmp, (size_t)attr.mq_msgsize, &prio, &ts);
    while (n < 0 && errno == EINTR);
    if (n < 0) {
        free(tmp);
        set_error(errno == ETIMEDOUT ? ERROR_TIMEOUT : ERROR_INVALID_HANDLE);
        return 0;
    }
    /* A message longer than the buffer is taken off the queue all the same. */
    if ((DWORD)n > size || (!buf && n > 0)) { free(tmp); set_error(ERROR_INSUFFICIENT_BUFFER); return 0; }
    if (n > 0) memcpy(buf, tmp, (size_t)n);
    free(tmp);
    if (read) *read = (DWORD)n;
    if (flags) *flags = prio ? MSGQUEUE_MSGALERT : 0;
    return 1;
}

BOOL WriteMsgQueue(void *h, const void *buf, DWORD size, DWORD timeout, DWORD flags)
{
    msgq_t *q = get_handle(h, H_MSGQ);
    struct mq_attr attr;
    struct timespec ts;
    int r;
    if (!q) { set_error(ERROR_INVALID_HANDLE); return 0; }
    if (q->read) { set_error(ERROR_ACCESS_DENIED); return 0; }
    if (mq_getattr(q->mq, &attr) < 0) { set_error(ERROR_INVALID_HANDLE); return 0; }
    if (size > q->cbMaxMessage || (long)size > attr.mq_msgsize) { set_error(ERROR_INSUFFICIENT_BUFFER); return 0; }
    if (!(q->flags & MSGQUEUE_ALLOW_BROKEN) && counterpart_count(q) == 0) {
        set_error(ERROR_PIPE_NOT_CONNECTED);
        return 0;
    }
    deadline(&ts, timeout == INFINITE ? 0 : timeout);
    do
        r = timeout == INFINITE ? mq_send(q->mq, buf, size, flags & MSGQUEUE_MSGALERT)
                                : mq_timedsend(q->mq, buf, size, flags & MSGQUEUE_MSGALERT, &ts);
    while (r < 0 && errno == EINTR);
    if (r < 0) { set_error(errno == ETIMEDOUT ? ERROR_TIMEOUT : ERROR_INVALID_HANDLE); return 0; }
    if (mq_getattr(q->mq, &attr) == 0 && (DWORD)attr.mq_curmsgs > q->highWater)
        q->highWater = (DWORD)attr.mq_curmsgs;
    return 1;
}

BOOL GetMsgQueueInfo(void *h, MSGQUEUEINFO *info)
{
    msgq_t *q = get_handle(h, H_MSGQ);
    struct mq_attr attr;
    int guard;
    if (!q) { set_error(ERROR_INVALID_HANDLE); return 0; }
    if (!info || info->dwSize < sizeof *info) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    if (mq_getattr(q->mq, &attr) < 0) { set_error(ERROR_INVALID_HANDLE); return 0; }
    if ((DWORD)attr.mq_curmsgs > q->highWater) q->highWater = (DWORD)attr.mq_curmsgs;
    info->dwFlags = q->flags;
    info->dwMaxMessages = q->maxMessages;
    info->cbMaxMessage = (DWORD)attr.mq_msgsize;
    info->dwCurrentMessages = (DWORD)attr.mq_curmsgs;
    info->dwMaxQueueMessages = q->highWater;
    guard = guard_enter(q->key);
    info->wNumReaders = (uint16_t)role_count(q->key, 1);
    info->wNumWriters = (uint16_t)role_count(q->key, 0);
    guard_leave(guard);
    return 1;
}

BOOL CloseMsgQueue(void *h)
{
    msgq_t *q = get_handle(h, H_MSGQ);
    char qname[256];
    int guard;
    if (!q) { set_error(ERROR_INVALID_HANDLE); return 0; }
    drop_handle(h);
    guard = guard_enter(q->key);
    mq_close(q->mq);
    role_release(q->key, q->read);
    if (q->usersFd >= 0) close(q->usersFd);
    /* The last handle anywhere takes the queue with it. */
    if (lock_is_free(q->key, ".users")) {
        snprintf(qname, sizeof qname, "/coredll-%s", q->key);
        mq_unlink(qname);
        remove_files(q->key);
    }
    guard_leave(guard);
    free(q);
    return 1;
}
