/*
 * Stand-in for the monitor calls of user32.dll (EnumDisplayMonitors, GetMonitorInfo, MonitorFromPoint,
 * MonitorFromRect) and shcore.dll (GetDpiForMonitor): monitors are a device that this machine lacks.
 * Built as libuser32.so and libshcore.so, which Mono loads for those DLL names.
 *
 * The layout comes from the environment variable MONITOR_LAYOUT, read on every call: one monitor per
 * entry, entries separated by ';', each "X,Y,WIDTH,HEIGHT[,DPI]" (DPI 96 when left out). The first
 * monitor is the primary one. Unset or empty means no monitors. Example: "0,0,1920,1080;1920,0,1280,1024,144".
 * A monitor's handle is its position in the list plus one; its work area is the whole monitor.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int x, y; } POINT;
typedef struct { unsigned int cbSize; RECT rcMonitor; RECT rcWork; unsigned int dwFlags; } MONITORINFO;
typedef int (*MONITORENUMPROC)(intptr_t hMonitor, intptr_t hdc, RECT *rect, intptr_t data);

#define MAX_MONITORS 64
#define MONITOR_DEFAULTTONULL 0
#define MONITOR_DEFAULTTOPRIMARY 1
#define MONITOR_DEFAULTTONEAREST 2
#define MONITORINFOF_PRIMARY 1
#define S_OK 0
#define E_INVALIDARG ((int)0x80070057)

typedef struct { RECT rect; unsigned int dpi; } Monitor;

static int read_layout(Monitor *monitors)
{
    const char *layout = getenv("MONITOR_LAYOUT");
    int count = 0;
    while (layout && *layout && count < MAX_MONITORS) {
        int x, y, width, height, consumed = 0;
        unsigned int dpi = 96;
        if (sscanf(layout, "%d,%d,%d,%d%n", &x, &y, &width, &height, &consumed) != 4)
            break;
        layout += consumed;
        if (*layout == ',' && sscanf(layout, ",%u%n", &dpi, &consumed) == 1)
            layout += consumed;
        monitors[count].rect = (RECT){ x, y, x + width, y + height };
        monitors[count].dpi = dpi;
        count++;
        layout = strchr(layout, ';');
        if (layout)
            layout++;
    }
    return count;
}

static long long gap(int low, int high, int otherLow, int otherHigh)
{
    if (otherHigh <= low) return (long long)low - otherHigh + 1;
    if (otherLow >= high) return (long long)otherLow - high + 1;
    return 0;
}

static intptr_t monitor_from_rect(const RECT *rect, unsigned int flags)
{
    Monitor monitors[MAX_MONITORS];
    int count = read_layout(monitors), best = -1;
    long long bestArea = 0, bestDistance = -1;

    /* The monitor with the largest intersection wins. */
    for (int i = 0; i < count; i++) {
        const RECT *m = &monitors[i].rect;
        long long width = (long long)(rect->right < m->right ? rect->right : m->right) - (rect->left > m->left ? rect->left : m->left);
        long long height = (long long)(rect->bottom < m->bottom ? rect->bottom : m->bottom) - (rect->top > m->top ? rect->top : m->top);
        if (width > 0 && height > 0 && width * height > bestArea) {
            bestArea = width * height;
            best = i;
        }
    }
    if (best >= 0)
        return best + 1;
    if (count == 0 || flags == MONITOR_DEFAULTTONULL)
        return 0;
    if (flags == MONITOR_DEFAULTTOPRIMARY)
        return 1;

    /* MONITOR_DEFAULTTONEAREST: the monitor closest to the rectangle. */
    for (int i = 0; i < count; i++) {
        const RECT *m = &monitors[i].rect;
        long long dx = gap(m->left, m->right, rect->left, rect->right);
        long long dy = gap(m->top, m->bottom, rect->top, rect->bottom);
        if (bestDistance < 0 || dx * dx + dy * dy < bestDistance) {
            bestDistance = dx * dx + dy * dy;
            best = i;
        }
    }
    return best + 1;
}

int EnumDisplayMonitors(intptr_t hdc, const RECT *clip, MONITORENUMPROC callback, intptr_t data)
{
    Monitor monitors[MAX_MONITORS];
    int count = read_layout(monitors);
    for (int i = 0; i < count; i++) {
        RECT rect = monitors[i].rect;
        if (!callback(i + 1, hdc, &rect, data))
            break;
    }
    return 1;
}

int GetMonitorInfo(intptr_t hMonitor, MONITORINFO *info)
{
    Monitor monitors[MAX_MONITORS];
    int count = read_layout(monitors);
    if (hMonitor < 1 || hMonitor > count || info == NULL)
        return 0;
    info->rcMonitor = monitors[hMonitor - 1].rect;
    info->rcWork = monitors[hMonitor - 1].rect;
    info->dwFlags = hMonitor == 1 ? MONITORINFOF_PRIMARY : 0;
    return 1;
}

intptr_t MonitorFromPoint(POINT point, unsigned int flags)
{
    RECT rect = { point.x, point.y, point.x + 1, point.y + 1 };
    return monitor_from_rect(&rect, flags);
}

intptr_t MonitorFromRect(const RECT *rect, unsigned int flags)
{
    return monitor_from_rect(rect, flags);
}

int GetDpiForMonitor(intptr_t hMonitor, int dpiType, unsigned int *dpiX, unsigned int *dpiY)
{
    Monitor monitors[MAX_MONITORS];
    int count = read_layout(monitors);
    if (hMonitor < 1 || hMonitor > count)
        return E_INVALIDARG;
    *dpiX = *dpiY = monitors[hMonitor - 1].dpi;
    return S_OK;
}
