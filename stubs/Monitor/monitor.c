/* Stand-in for the native "Monitor" plug-in (a device: the monitor): it reports the monitor's and
   the desktop's size from the environment (MONITOR_WIDTH, MONITOR_HEIGHT, DESKTOP_WIDTH,
   DESKTOP_HEIGHT), by default a 1920x1080 monitor whose desktop is 40 pixels shorter. */
#include <stdlib.h>

static int setting(const char *name, int fallback)
{
    const char *v = getenv(name);
    return v && *v ? atoi(v) : fallback;
}

int GetScreenWidth(void) { return setting("MONITOR_WIDTH", 1920); }
int GetScreenHeight(void) { return setting("MONITOR_HEIGHT", 1080); }
int GetDesktopWidth(void) { return setting("DESKTOP_WIDTH", GetScreenWidth()); }
int GetDesktopHeight(void) { return setting("DESKTOP_HEIGHT", GetScreenHeight() - 40); }
