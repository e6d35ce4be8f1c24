/* A plain stand-in for the Windows USER32.DLL functions the program imports, which Mono does not have.
   Built by gcc as libUSER32.DLL.so beside the exe, where Mono looks for "USER32.DLL".
   Window styles are kept per (window, index), so a value set is read back; no window is found by caption. */
#include <stdint.h>

#define MAX_VALUES 64

static struct { intptr_t hWnd; int index; intptr_t value; } values[MAX_VALUES];
static int count;

static int find(intptr_t hWnd, int index)
{
    for (int i = 0; i < count; i++)
        if (values[i].hWnd == hWnd && values[i].index == index)
            return i;
    return -1;
}

intptr_t GetWindowLong(intptr_t hWnd, int nIndex)
{
    int i = find(hWnd, nIndex);
    return i < 0 ? 0 : values[i].value;
}

intptr_t SetWindowLong(intptr_t hWnd, int nIndex, intptr_t dwNewLong)
{
    int i = find(hWnd, nIndex);
    intptr_t previous = i < 0 ? 0 : values[i].value;
    if (i < 0 && count < MAX_VALUES)
    {
        i = count++;
        values[i].hWnd = hWnd;
        values[i].index = nIndex;
    }
    if (i >= 0)
        values[i].value = dwNewLong;
    return previous;
}

intptr_t FindWindow(const char *lpClassName, const char *lpWindowName)
{
    return 0;
}

intptr_t FindWindowEx(intptr_t hWndParent, intptr_t hWndChildAfter, const char *lpClassName, const char *lpWindowName)
{
    return 0;
}

uint32_t GetWindowThreadProcessId(intptr_t hWnd, uint32_t *lpdwProcessId)
{
    if (lpdwProcessId)
        *lpdwProcessId = 0;
    return 0;
}

int ShowWindow(intptr_t hWnd, int nCmdShow)
{
    return 0;
}

int SetForegroundWindow(intptr_t hWnd)
{
    return 0;
}
