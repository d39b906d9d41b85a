/* Stands in for the user32 entry points Mono lacks on Linux that the main window calls at
   start-up and while it runs: RegisterWindowMessage, LockWindowUpdate, GetAsyncKeyState,
   GetForegroundWindow, GetWindowThreadProcessId and SendMessage. */
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* Each distinct name gets its own message number from 0xC000 up, and the same name always gets
   the same number, as on Windows. */
static char *names[0x4000];
static int name_count;

int RegisterWindowMessage(const char *name)
{
    int i;
    if (name == NULL)
        return 0;
    for (i = 0; i < name_count; i++)
        if (strcmp(names[i], name) == 0)
            return 0xC000 + i;
    if (name_count == 0x4000)
        return 0;
    names[name_count] = strdup(name);
    return 0xC000 + name_count++;
}

/* Drawing is not held back; the call succeeds. */
int LockWindowUpdate(void *window)
{
    (void)window;
    return 1;
}

/* No key state is read outside the window's own events: every key reads as up. */
short GetAsyncKeyState(int key)
{
    (void)key;
    return 0;
}

/* Which window has the user's input is the X server's to know, not asked here: no window is
   reported as the foreground one. */
void *GetForegroundWindow(void)
{
    return NULL;
}

/* Every window of the program is made on its one UI thread; the process id stands for it. No
   window (NULL) has none. */
long GetWindowThreadProcessId(void *window, long *process)
{
    if (window == NULL)
        return 0;
    if (process != NULL)
        *process = (long)getpid();
    return (long)getpid();
}

/* Window messages of Windows Forms under Mono go through its own queue, not a native window
   procedure: a message sent here reaches none and gives 0, as Mono's own stand-in does. */
long SendMessage(void *window, unsigned int message, void *wparam, void *lparam)
{
    (void)window; (void)message; (void)wparam; (void)lparam;
    return 0;
}
