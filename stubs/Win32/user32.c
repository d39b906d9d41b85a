/* Stands in for the user32 entry points Mono lacks on Linux that the main window calls at
   start-up and while it runs: RegisterWindowMessage, LockWindowUpdate and GetAsyncKeyState.
   (SendMessage is Mono's own.) */
#include <stdlib.h>
#include <string.h>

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
