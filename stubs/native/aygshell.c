/* Stands in for aygshell.dll of Windows CE (the shell helpers): SHSipPreference.
 * The host has a real keyboard and no soft input panel, so every preference is accepted. */
#include <stdint.h>

int32_t SHSipPreference(void *hWnd, int32_t st)
{
    (void)hWnd;
    (void)st;
    return 1;
}
