/* Stands in for the product's PPTPresenterMode.dll, the presenter view's window on the second screen, which 071's
   PresenterModeApi loads with kernel32's LoadLibrary from the player's Plugins folder (the build puts this library
   there as Assets/Plugins/PPTPresenterMode.dll) and calls through GetProcAddress. The window keeps what it is set:
   its place and size on the screen it is given (this desktop has one screen: the main one), shown, maximised, minimised or full
   screen, the slide count, the current slide's and the next one's pictures, each slide's strip picture, the notes and
   their style, the titles and the buttons' states; closing it ends it. Nothing is drawn. The user is the Player's
   input: a `presenter <button>` line presses the window's previous, next or close button (UserPressesPresenter), and
   the window sends its message for it, as JSON, to the callback it was made with; what the window shows is read back
   by UserSeesPresenter. Strings come as UTF-16 ending in a 0 and are read as far as that 0. Only the entry points the scripts call, and the user's. */
#include <stdint.h>
#include <stdlib.h>
#include <stdio.h>
#include <string.h>

#define PRESENTER_WINDOW ((intptr_t)0x10020)
#define MAX_TEXT 32768
#define SW_MAXIMIZE 3
#define SW_MINIMIZE 6
#define SW_RESTORE 9

typedef void (*PresenterCallback)(const char *message);

typedef struct
{
    uint16_t *picture;
    int hidden;
} Slide;

static struct
{
    int open;
    int showCmd;
    int fullScreen;
    PresenterCallback callback;
    int left, top, width, height;
    int slideCount;
    Slide *slides; /* numbered from 1, as the window counts */
    int currentSlide, animationIndex, animationCount;
    uint16_t *currentPicture, *nextPicture;
    int currentIsBlack;
    uint16_t *title, *nextSlideTitle, *remarks;
    int remarksBold, remarksItalic, remarksUnderline;
    int brushSelected, brushEnabled, slideBlackSelected;
} s_window;

static uint16_t *s_frameworkDir, *s_presenterDir, *s_logDir, *s_uiLanguage;

static void set_text(uint16_t **field, const uint16_t *text)
{
    size_t n = 0;
    uint16_t *copy = 0;
    if (text)
    {
        while (n < MAX_TEXT && text[n]) n++;
        copy = malloc((n + 1) * sizeof(uint16_t));
        if (!copy) return;
        memcpy(copy, text, n * sizeof(uint16_t));
        copy[n] = 0;
    }
    free(*field);
    *field = copy;
}

static int is_window(intptr_t hwnd)
{
    return s_window.open && hwnd == PRESENTER_WINDOW;
}

static void set_slide_count(int count)
{
    int i;
    Slide *slides;
    if (count < 0) count = 0;
    for (i = count + 1; i <= s_window.slideCount; i++) free(s_window.slides[i].picture);
    slides = realloc(s_window.slides, (size_t)(count + 1) * sizeof(Slide));
    if (!slides && count) return;
    for (i = s_window.slideCount + 1; i <= count; i++) slides[i].picture = 0, slides[i].hidden = 0;
    s_window.slides = slides;
    s_window.slideCount = count;
}

void ClosePresenterWnd(intptr_t hwnd)
{
    uint16_t **texts[] = { &s_window.currentPicture, &s_window.nextPicture, &s_window.title, &s_window.nextSlideTitle, &s_window.remarks };
    size_t i;
    if (!is_window(hwnd)) return;
    set_slide_count(0);
    for (i = 0; i < sizeof texts / sizeof texts[0]; i++) set_text(texts[i], 0);
    free(s_window.slides);
    memset(&s_window, 0, sizeof s_window);
}

/* One presenter window at a time: a new one takes the place of the one open. */
intptr_t CreatePresenterModeWndByNo(int showCmd, PresenterCallback callback, int slideCount, int currentSlide, int left, int top, int width, int height)
{
    ClosePresenterWnd(PRESENTER_WINDOW);
    s_window.open = 1;
    s_window.showCmd = showCmd;
    s_window.callback = callback;
    s_window.left = left;
    s_window.top = top;
    s_window.width = width;
    s_window.height = height;
    set_slide_count(slideCount);
    s_window.currentSlide = currentSlide;
    s_window.brushEnabled = 1;
    return PRESENTER_WINDOW;
}

void SetFullScreen(intptr_t hwnd, int fullScreen)
{
    if (is_window(hwnd)) s_window.fullScreen = fullScreen != 0;
}

void SetFrameWorkDir(const uint16_t *dir) { set_text(&s_frameworkDir, dir); }
void SetPPTPresenterDir(const uint16_t *dir) { set_text(&s_presenterDir, dir); }
void SetLogDir(const uint16_t *dir) { set_text(&s_logDir, dir); }
void SetUILanguage(const uint16_t *language) { set_text(&s_uiLanguage, language); }

/* The current slide's picture (black while the screen is blacked out) and the next one's. */
int SetPresenterThumbnail(intptr_t hwnd, int currentSlide, int animationIndex, int animationCount, const uint16_t *currentPicture, const uint16_t *nextPicture, int currentIsBlack)
{
    if (!is_window(hwnd)) return 0;
    s_window.currentSlide = currentSlide;
    s_window.animationIndex = animationIndex;
    s_window.animationCount = animationCount;
    set_text(&s_window.currentPicture, currentPicture);
    set_text(&s_window.nextPicture, nextPicture);
    s_window.currentIsBlack = currentIsBlack != 0;
    return 1;
}

/* A slide's picture in the strip (slides numbered from 1) and whether the slide is hidden. */
int SetPresenterSubThumbnail(intptr_t hwnd, int slide, const uint16_t *picture, int hidden, int forceRefresh)
{
    Slide *s;
    if (!is_window(hwnd) || slide < 1 || slide > s_window.slideCount) return 0;
    s = &s_window.slides[slide];
    (void)forceRefresh; /* nothing is drawn: every picture set is shown */
    s->hidden = hidden != 0;
    set_text(&s->picture, picture);
    return 1;
}

/* The screen the window moves to. */
void SwitchMonitor(intptr_t hwnd, int left, int top, int width, int height)
{
    if (!is_window(hwnd)) return;
    s_window.left = left;
    s_window.top = top;
    s_window.width = width;
    s_window.height = height;
}

void SetRemarks(intptr_t hwnd, const uint16_t *remarks, int bold, int italic, int underline)
{
    if (!is_window(hwnd)) return;
    set_text(&s_window.remarks, remarks);
    s_window.remarksBold = bold != 0;
    s_window.remarksItalic = italic != 0;
    s_window.remarksUnderline = underline != 0;
}

void SetWndTitle(intptr_t hwnd, const uint16_t *title)
{
    if (is_window(hwnd)) set_text(&s_window.title, title);
}

void SetNextSlideTitle(intptr_t hwnd, const uint16_t *title)
{
    if (is_window(hwnd)) set_text(&s_window.nextSlideTitle, title);
}

void SetBtnBrushSelect(intptr_t hwnd, int selected)
{
    if (is_window(hwnd)) s_window.brushSelected = selected != 0;
}

void SetBtnBrushEnabled(intptr_t hwnd, int enabled)
{
    if (is_window(hwnd)) s_window.brushEnabled = enabled != 0;
}

void SetBtnSlideBlackSelect(intptr_t hwnd, int selected)
{
    if (is_window(hwnd)) s_window.slideBlackSelected = selected != 0;
}

/* The deck's new slide count, laid out for the screen size given. */
void ReAddSlideCount(intptr_t hwnd, int slideCount, int screenWidth, int screenHeight)
{
    if (!is_window(hwnd)) return;
    set_slide_count(slideCount);
    s_window.width = screenWidth;
    s_window.height = screenHeight;
}

void RestorePresenterWnd(intptr_t hwnd)
{
    if (is_window(hwnd)) s_window.showCmd = SW_RESTORE;
}

void MaxPresenterWnd(intptr_t hwnd)
{
    if (is_window(hwnd)) s_window.showCmd = SW_MAXIMIZE;
}

void MinPresenterWnd(intptr_t hwnd)
{
    if (is_window(hwnd)) s_window.showCmd = SW_MINIMIZE;
}

/* The user's side. The buttons and the message each sends (its msg_type, as the window numbers them). */
static const struct
{
    const char *button;
    int message;
} s_buttons[] = { { "close", 1 }, { "previous", 10 }, { "next", 11 } };

void UserPressesPresenter(const char *button)
{
    char message[64];
    size_t i;
    if (!s_window.open || !s_window.callback || !button) return;
    for (i = 0; i < sizeof s_buttons / sizeof s_buttons[0]; i++)
    {
        if (strcmp(button, s_buttons[i].button) != 0) continue;
        snprintf(message, sizeof message, "{\"msg_type\":%d}", s_buttons[i].message);
        s_window.callback(message);
        return;
    }
}

/* What the window shows: the current slide (from 1; 0: no window open), and in text the field named: "notes",
   "title", "nextTitle", "picture" (the current slide's) or "nextPicture" (0: none). */
int UserSeesPresenter(const char *field, const uint16_t **text)
{
    const uint16_t *shown = 0;
    if (field && strcmp(field, "notes") == 0) shown = s_window.remarks;
    else if (field && strcmp(field, "title") == 0) shown = s_window.title;
    else if (field && strcmp(field, "nextTitle") == 0) shown = s_window.nextSlideTitle;
    else if (field && strcmp(field, "picture") == 0) shown = s_window.currentPicture;
    else if (field && strcmp(field, "nextPicture") == 0) shown = s_window.nextPicture;
    if (text) *text = shown;
    return s_window.open ? s_window.currentSlide : 0;
}
