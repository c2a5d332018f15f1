/* Stands in for the native HardCursor.dll (mapped by Assembly-CSharp.dll.config) for the scripts that import it
   directly (043, 071; 024's loader takes the managed HardCursor.cs beside this file): the image of a Win32 cursor
   (ids 32512-32651) as RGBA, a blank, transparent 32x32 one as cursors are not drawn here, kept until Release. */
#include <stdint.h>
#include <stdlib.h>

#define SIZE 32

static uint8_t *s_image;

void Release(void)
{
    free(s_image);
    s_image = 0;
}

uint8_t *GetHardCursor(int cursorId, int *width, int *height)
{
    Release();
    *width = *height = 0;
    if (cursorId < 32512 || cursorId > 32651) return 0;
    s_image = calloc(SIZE * SIZE, 4);
    if (!s_image) return 0;
    *width = *height = SIZE;
    return s_image;
}
