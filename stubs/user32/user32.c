/*
 * Stand-in for user32.dll (the Windows window manager) under Mono on Linux, built as libuser32.so and
 * mapped with <dllmap dll="user32.dll" ...> in the calling program's .config. There are no Win32 windows
 * here: the calls keep the foreground and active window handles in this process and report the calling
 * thread as the thread of every window.
 */
#define _GNU_SOURCE
#include <stddef.h>
#include <stdint.h>
#include <unistd.h>
#include <sys/syscall.h>
#include <dlfcn.h>

typedef void *HWND;
typedef void *HICON;

/* FlashWindowEx's FLASHWINFO as the System Verifier (014) declares it. */
typedef struct {
    uint16_t cbSize;
    HWND hwnd;
    uint32_t dwFlags;
    uint16_t uCount;
    uint32_t dwTimeout;
} FLASHWINFO;

static HWND foreground_window;
static HWND active_window;

/* Nothing flashes; returns whether the window was the active one before the call. */
int16_t FlashWindowEx(FLASHWINFO *pfwi)
{
    if (pfwi == NULL || pfwi->cbSize != sizeof(FLASHWINFO))
        return 0;
    return pfwi->hwnd != NULL && pfwi->hwnd == active_window;
}

HWND GetForegroundWindow(void)
{
    return foreground_window;
}

int32_t SetForegroundWindow(HWND window)
{
    if (window == NULL)
        return 0;
    foreground_window = window;
    return 1;
}

HWND SetActiveWindow(HWND window)
{
    HWND previous = active_window;
    active_window = window;
    return previous;
}

int32_t GetWindowThreadProcessId(HWND window, int32_t *process_id)
{
    (void)window;
    if (process_id != NULL)
        *process_id = (int32_t)getpid();
    return (int32_t)syscall(SYS_gettid);
}

/* All windows share this process's input state, so attaching always succeeds. */
int32_t AttachThreadInput(int32_t id_attach, int32_t id_attach_to, int32_t attach)
{
    (void)attach;
    return id_attach != id_attach_to;
}

/* LockWindowUpdate (the shell, 001): Mono's window system repaints on its own, so painting is never
   held; the call reports success as Windows does. */
int32_t LockWindowUpdate(int32_t windowHandle)
{
    (void)windowHandle;
    return 1;
}

/* CopyIcon (the shell's image manager, 001): under Mono an icon handle is a GDI+ image of libgdiplus,
   so the copy is a clone of that image, which the caller owns; NULL when it cannot be made. */
HICON CopyIcon(HICON icon)
{
    static int (*clone_image)(void *, void **);
    void *copy = NULL;
    if (clone_image == NULL) {
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
        if (gdiplus != NULL)
            *(void **)(&clone_image) = dlsym(gdiplus, "GdipCloneImage");
    }
    if (clone_image == NULL || icon == NULL || clone_image(icon, &copy) != 0)
        return NULL;
    return copy;
}

/* DestroyIcon (the shell's image manager, 001): frees an icon that CopyIcon made, a libgdiplus image. */
int32_t DestroyIcon(HICON icon)
{
    static int (*dispose_image)(void *);
    if (dispose_image == NULL) {
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
        if (gdiplus != NULL)
            *(void **)(&dispose_image) = dlsym(gdiplus, "GdipDisposeImage");
    }
    return icon != NULL && dispose_image != NULL && dispose_image(icon) == 0;
}

/* PostMessage (012's "What's This?" button posts WM_SYSCOMMAND/SC_CONTEXTHELP to its form): Mono's windows
   take no Win32 messages, so the message is accepted for a window handle, as Windows answers a post to a
   live window, and not delivered. */
int32_t PostMessage(HWND window, uint32_t message, intptr_t wParam, intptr_t lParam)
{
    (void)message;
    (void)wParam;
    (void)lParam;
    return window != NULL;
}
