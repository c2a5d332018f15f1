/* The one desktop of this machine that the Win32 stand-ins (user32.c, gdi32.c) answer for: one screen of the player's
   size and the player's own window, owned by this process. */
#ifndef WIN32_STANDIN_DESKTOP_H
#define WIN32_STANDIN_DESKTOP_H
#include <stdint.h>

/* The screen is the player's: the Unity stand-in's Screen is 1920x1080 (stubs/UnityEngine/Screen.cs), at 96 dpi. */
#define SCREEN_WIDTH 1920
#define SCREEN_HEIGHT 1080
#define SCREEN_DPI 96

/* The player's window: the one top-level window, with no child windows. */
#define PLAYER_WINDOW ((intptr_t)0x10010)

#endif
