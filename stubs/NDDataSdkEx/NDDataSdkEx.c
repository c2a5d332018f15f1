/* Stands in for the analytics SDK libNDDataSdkEx (111's StatisticManager; mapped by Assembly-CSharp.dll.config): it
   takes the app's registration, user and events, and sends nothing (no analytics service here, no peer). Only the
   entry points the scripts declare. */
#include <stdint.h>

static int s_init;
static int s_debug;
static long long s_userId;

int Init(const uint16_t *sdkDirectory, const char *appKey, const char *appVersion, const char *channel, int envType)
{
    (void)sdkDirectory; (void)appVersion; (void)channel;
    s_init = appKey && appKey[0] && envType >= 0;
    return s_init;
}

void Release(void)
{
    s_init = 0;
    s_userId = 0;
}

void Login(long long userId, const char *accountId)
{
    (void)accountId;
    s_userId = userId;
}

void Logout(void)
{
    s_userId = 0;
}

void AddEvent(const char *eventId)
{
    (void)eventId;
}

void AddEventAttribute(const char *eventId, const char *attribute)
{
    (void)eventId; (void)attribute;
}

void AddEventMap(const char *eventId, void **mapAttributes, int count)
{
    (void)eventId; (void)mapAttributes; (void)count;
}

void AddEventMapValue(const char *eventId, void **mapAttributes, int count, int value)
{
    (void)eventId; (void)mapAttributes; (void)count; (void)value;
}

/* An exception report is taken while initialised. */
int AddException(const char *exceptionType, int level, const char *description)
{
    (void)level; (void)description;
    return s_init && exceptionType != 0;
}

void SetDebugMode(int isDebugMode)
{
    s_debug = isDebugMode;
}
