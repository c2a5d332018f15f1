/* Stands in for iFlytek's MSC speech library (msc.dll / libmsc.so), whose cloud synthesis is not rebuilt: a session
 * answers the text put into it with 16 kHz mono 16-bit PCM made from that text (a voiced tone a character, a pause at
 * spaces and punctuation), pitched, paced and loud as the session's pitch, speed and volume parameters (0 to 100, 50
 * by default) ask. Nothing is recognisable speech. The login always succeeds: no account is checked. Only the calls
 * 025's FlyTTS makes are here; one session at a time, as FlyTTS runs them. */
#include <stdlib.h>
#include <string.h>

#define SAMPLE_RATE 16000
#define PI 3.14159265358979323846
#define FLAG_DATA_END 2

static int s_pitch = 50, s_speed = 50, s_volume = 50;
static unsigned short *s_text;
static int s_textLen;
static short *s_pcm;
static int s_pcmBytes;

static int param(const char *params, const char *name, int fallback)
{
    const char *p = params ? strstr(params, name) : NULL;
    if (!p) return fallback;
    p = strchr(p, '=');
    return p ? atoi(p + 1) : fallback;
}

static int is_pause(unsigned short c)
{
    return c <= ' ' || (c < 128 && strchr(".,;:!?'\"()-", c) != NULL) || c == 0x3000 || c == 0x3001 || c == 0x3002 ||
           c == 0xFF0C || c == 0xFF01 || c == 0xFF1F;
}

/* sin(x) for any x: reduced to [-pi, pi], then a 9th-order Taylor polynomial (no libm needed). */
static double wave(double x)
{
    double x2;
    x -= 2 * PI * (double)(long)(x / (2 * PI));
    if (x > PI) x -= 2 * PI;
    if (x < -PI) x += 2 * PI;
    if (x > PI / 2) x = PI - x;
    if (x < -PI / 2) x = -PI - x;
    x2 = x * x;
    return x * (1 - x2 / 6 * (1 - x2 / 20 * (1 - x2 / 42 * (1 - x2 / 72))));
}

static void reset(void)
{
    free(s_text); s_text = NULL; s_textLen = 0;
    free(s_pcm); s_pcm = NULL; s_pcmBytes = 0;
}

int MSPLogin(const char *usr, const char *pwd, const char *params) { return 0; }

int MSPLogout(void) { return 0; }

const char *QTTSSessionBegin(const char *params, int *errorCode)
{
    reset();
    s_pitch = param(params, "pitch", 50);
    s_speed = param(params, "speed", 50);
    s_volume = param(params, "volume", 50);
    if (errorCode) *errorCode = 0;
    return "msc-session";
}

/* The text comes as UTF-16 (FlyTTS marshals it so), textLen its length in bytes. */
int QTTSTextPut(const unsigned short *sessionID, const unsigned short *text, unsigned int textLen, const unsigned short *params)
{
    if (!text || textLen < 2) return 10109; /* no text */
    free(s_text);
    s_textLen = (int)(textLen / 2);
    s_text = malloc(sizeof(unsigned short) * s_textLen);
    memcpy(s_text, text, sizeof(unsigned short) * s_textLen);
    return 0;
}

/* The whole speech in one chunk, with the end flag. */
const void *QTTSAudioGet(const unsigned short *sessionID, int *audioLen, int *synthStatus, int *errorCode)
{
    if (!s_pcm && s_text) {
        double pace = 50.0 / (s_speed > 0 ? s_speed : 1);
        double base = 110.0 * (1.0 + s_pitch / 50.0);
        double gain = 0.4 * (s_volume > 100 ? 100 : s_volume) / 50.0;
        int total = 0, i, k;
        for (i = 0; i < s_textLen; i++) total += (int)(SAMPLE_RATE * (is_pause(s_text[i]) ? 0.12 : 0.18) * pace);
        s_pcm = calloc(total > 0 ? total : 1, sizeof(short));
        s_pcmBytes = total * (int)sizeof(short);
        for (i = 0, k = 0; i < s_textLen; i++) {
            int n = (int)(SAMPLE_RATE * (is_pause(s_text[i]) ? 0.12 : 0.18) * pace), j;
            double freq = base * (1.0 + (s_text[i] % 12) / 24.0);
            for (j = 0; j < n; j++, k++) {
                if (!is_pause(s_text[i]))
                    s_pcm[k] = (short)(32767 * gain * wave(PI * j / n) * wave(2 * PI * freq * j / SAMPLE_RATE));
            }
        }
    }
    if (audioLen) *audioLen = s_pcmBytes;
    if (synthStatus) *synthStatus = FLAG_DATA_END;
    if (errorCode) *errorCode = s_pcm ? 0 : 10109;
    return s_pcm;
}

int QTTSSessionEnd(const unsigned short *sessionID, const unsigned short *hints)
{
    reset();
    return 0;
}
