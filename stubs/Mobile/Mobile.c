/* Stands in for the phone link SDK "Mobile" (014's MobileSdk; mapped by Assembly-CSharp.dll.config): it takes its
   settings and callbacks, and with no phone paired (no LAN server here, no peer) nothing is sent: the send calls answer
   0, and the pairing QR content is empty. Only the entry points the scripts declare. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define CALLBACK_TYPES 4
#define RT_QR_CONTENT 0

static int s_init;
static int s_lanPort;
static void *s_callbacks[CALLBACK_TYPES];

int Init(const uint16_t *configCachePath, const uint16_t *logPath, const uint16_t *ppt101LibraryPath, const uint16_t *language)
{
    (void)configCachePath; (void)logPath; (void)ppt101LibraryPath; (void)language;
    s_init = 1;
    return 0;
}

int LazyInit(int lanPort, const uint16_t *recvFilePath)
{
    (void)recvFilePath;
    if (!s_init) return -1;
    s_lanPort = lanPort;
    return 0;
}

int UnInit(void)
{
    if (!s_init) return 0;
    s_init = 0;
    s_lanPort = 0;
    memset(s_callbacks, 0, sizeof s_callbacks);
    return 1;
}

/* A setting ({"type":...,"param":{...}}) is taken while initialised. */
int SetParamByJson(const char *json, const char *uid)
{
    (void)uid;
    return s_init && json && json[0] ? 1 : 0;
}

int SetCallbackFunc(int type, void *func)
{
    if (!s_init || type < 0 || type >= CALLBACK_TYPES) return -1;
    s_callbacks[type] = func;
    return 1;
}

/* Nothing is sent: no phone is paired. */
int SendPacket(const char *session, const char *data, uint32_t size)
{
    (void)session; (void)data; (void)size;
    return 0;
}

int SendCmdOper(const char *json)
{
    (void)json;
    return 0;
}

int SendThumbFile(intptr_t session, const uint16_t *filePath, int pageNum, int isHDThumb)
{
    (void)session; (void)filePath; (void)pageNum; (void)isHDThumb;
    return 0;
}

int PagePlayStateChanged(intptr_t presWnd, int isPlay, const char *uid)
{
    (void)presWnd; (void)isPlay; (void)uid;
    return 0;
}

int PageChanged(intptr_t presWnd, int pageNum)
{
    (void)presWnd; (void)pageNum;
    return 0;
}

/* The caller frees it with ReleaseRes(RT_QR_Content). */
char *GetQRContent(void)
{
    char *content = malloc(1);
    if (content) content[0] = 0;
    return content;
}

int ReleaseRes(int type, void *data)
{
    if (type != RT_QR_CONTENT || !data) return 0;
    free(data);
    return 1;
}
