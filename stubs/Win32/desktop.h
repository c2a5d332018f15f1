/* The one desktop of this machine that the Win32 stand-ins (user32.c, gdi32.c, kernel32.c, ...) answer for: a screen
   of the player's size and the player's own window, owned by this process. */
#ifndef WIN32_STANDIN_DESKTOP_H
#define WIN32_STANDIN_DESKTOP_H
#include <stdint.h>

/* The screen is the player's: the Unity stand-in's Screen is 1920x1080 (stubs/UnityEngine/Screen.cs), at 96 dpi. */
#define SCREEN_WIDTH 1920
#define SCREEN_HEIGHT 1080
#define SCREEN_DPI 96

/* The player's window: the one top-level window, with no child windows. */
#define PLAYER_WINDOW ((intptr_t)0x10010)

/* The primary monitor (user32.c): the screen above; more to its right as the Player connects them. */
#define PLAYER_MONITOR ((intptr_t)0x40010)

/* Shared inside the library, not exported. */
#define HIDDEN __attribute__((visibility("hidden")))

/* The calling thread's last error (kernel32.c), as the Windows calls set it. */
HIDDEN void set_last_error(uint32_t code);

/* Text: UTF-16 to UTF-8 and back (text.c), malloc'd, 0 for none; a path's '\\' separators become '/'. */
HIDDEN char *utf16_to_utf8(const uint16_t *text);
HIDDEN char *utf16_to_path(const uint16_t *path);
HIDDEN uint16_t *utf8_to_utf16(const char *text);

/* The user's choice for the next dialog (comdlg32.c): the paths the Player's `choose` lines named. */
HIDDEN int chosen_count(void);
HIDDEN const uint16_t *chosen_path(int index);
HIDDEN void clear_choice(void);

/* A blank icon of the size asked for (shell32.c). */
HIDDEN intptr_t blank_icon(int size);

#endif
