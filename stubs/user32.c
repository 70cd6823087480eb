/*
 * Stand-in for the Windows user32.dll functions that the library calls, built as libuser32.so
 * for Mono. There are no windows here: FindWindow finds none and PostMessage posts nothing.
 */
#include <stdint.h>

void *FindWindow(const char *className, const char *windowName)
{
    return 0;
}

int32_t PostMessage(void *hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
    return 0;
}
