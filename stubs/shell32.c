/*
 * Stand-in for the Windows shell32.dll function Shell_NotifyIconGetRect, built as libshell32.so
 * for Mono. The stand-in tray is a row of 16x16 slots along the top of the screen, one slot for
 * each icon id.
 */
#include <stdint.h>

typedef struct
{
    uint32_t cbSize;
    void *hWnd;
    uint32_t uID;
    struct { uint32_t a; uint16_t b; uint16_t c; uint8_t d[8]; } guidItem;
} NOTIFYICONIDENTIFIER;

typedef struct
{
    int32_t left;
    int32_t top;
    int32_t right;
    int32_t bottom;
} RECT;

int32_t Shell_NotifyIconGetRect(const NOTIFYICONIDENTIFIER *identifier, RECT *iconLocation)
{
    iconLocation->left = 16 * (int32_t)identifier->uID;
    iconLocation->top = 0;
    iconLocation->right = iconLocation->left + 16;
    iconLocation->bottom = 16;
    return 0; /* S_OK */
}
