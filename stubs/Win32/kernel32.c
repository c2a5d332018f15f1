/* Stands in for Windows' kernel32.dll (mapped by Assembly-CSharp.dll.config) as this machine answers: the thread's
   last error; named mutexes held per name for this machine, across processes (each name is a lock file in the
   temp folder, $TMPDIR or /tmp, read-locked by every process that has the mutex open and write-locked for the
   moment one looks whether another has: a second CreateMutex of a name that is open anywhere reports
   ERROR_ALREADY_EXISTS, and a name is free again once every handle to it is closed or its processes have ended);
   drives as this machine's mounted file systems; file attributes as Mono reports them here; libraries loaded with
   dlopen; a setting file's value read from the file. Only the entry points the scripts declare. */
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/statfs.h>
#include <sys/statvfs.h>
#include <sys/syscall.h>
#include <unistd.h>
#include "desktop.h"

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127
#define ERROR_ALREADY_EXISTS 183
#define ERROR_FILENAME_EXCED_RANGE 206
#define ERROR_NOT_OWNER 288

#define DRIVE_UNKNOWN 0
#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_REMOTE 4
#define DRIVE_FIXED 3
#define DRIVE_CDROM 5
#define DRIVE_RAMDISK 6

#define FILE_ATTRIBUTE_READONLY 0x1
#define FILE_ATTRIBUTE_HIDDEN 0x2
#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define FILE_ATTRIBUTE_NORMAL 0x80
#define FILE_ATTRIBUTE_REPARSE_POINT 0x400
#define INVALID_FILE_ATTRIBUTES 0xFFFFFFFFu

#define MAX_HANDLES 256
#define HANDLE_BASE 0x100000

static __thread uint32_t s_lastError;

void set_last_error(uint32_t code)
{
    s_lastError = code;
}

uint32_t GetLastError(void)
{
    return s_lastError;
}

/* A mutex of this process: named ones are shared with other processes through their lock file. */
typedef struct
{
    char *name;    /* 0: unnamed */
    int fd;        /* the name's lock file, read-locked while open here */
    int handles;   /* handles open to it in this process */
    long owner;    /* the owning thread, 0: none */
    int recursion;
} Mutex;

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static Mutex *s_handles[MAX_HANDLES];

static long thread_id(void)
{
    return (long)syscall(SYS_gettid);
}

static intptr_t new_handle(Mutex *mutex)
{
    int i;
    for (i = 0; i < MAX_HANDLES; i++)
        if (!s_handles[i])
        {
            s_handles[i] = mutex;
            mutex->handles++;
            return HANDLE_BASE + 4 * i;
        }
    return 0;
}

static int handle_index(intptr_t handle)
{
    intptr_t i = (handle - HANDLE_BASE) / 4;
    if (handle < HANDLE_BASE || (handle - HANDLE_BASE) % 4 || i >= MAX_HANDLES || !s_handles[i]) return -1;
    return (int)i;
}

/* The name's lock file: the temp folder's Win32.mutex.<name>, the name's other bytes than letters, digits, '-', '_'
   and '.' written as %XX. */
static int lock_path(const char *name, char *path, size_t size)
{
    const char *dir = getenv("TMPDIR");
    size_t o;
    const unsigned char *c;
    if (!dir || !*dir) dir = "/tmp";
    o = (size_t)snprintf(path, size, "%s/Win32.mutex.", dir);
    for (c = (const unsigned char *)name; *c && o + 4 < size; c++)
    {
        if ((*c >= 'a' && *c <= 'z') || (*c >= 'A' && *c <= 'Z') || (*c >= '0' && *c <= '9') || *c == '-' || *c == '_' || *c == '.')
            path[o++] = (char)*c;
        else
            o += (size_t)snprintf(path + o, size - o, "%%%02X", *c);
    }
    path[o] = 0;
    return *c == 0;
}

static int set_lock(int fd, short type, int wait)
{
    struct flock lock;
    memset(&lock, 0, sizeof lock);
    lock.l_type = type;
    lock.l_whence = SEEK_SET;
    return fcntl(fd, wait ? F_SETLKW : F_SETLK, &lock);
}

intptr_t CreateMutexW(void *attributes, int initialOwner, const uint16_t *name)
{
    Mutex *mutex = 0;
    intptr_t handle;
    int existed = 0, i;
    char *utf8 = 0, path[512];
    (void)attributes;
    pthread_mutex_lock(&s_lock);
    if (name && name[0])
    {
        utf8 = utf16_to_utf8(name);
        if (!utf8) { set_last_error(ERROR_NOT_ENOUGH_MEMORY); goto fail; }
        for (i = 0; i < MAX_HANDLES && !mutex; i++)
            if (s_handles[i] && s_handles[i]->name && strcmp(s_handles[i]->name, utf8) == 0) mutex = s_handles[i];
        if (mutex)
            existed = 1; /* open in this process already */
        else
        {
            int fd;
            if (!lock_path(utf8, path, sizeof path)) { set_last_error(ERROR_FILENAME_EXCED_RANGE); goto fail; }
            fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0666);
            if (fd < 0) { set_last_error(ERROR_PATH_NOT_FOUND); goto fail; }
            /* No other process has it open when it can be write-locked; it is then held (read-locked) as this one's. */
            if (set_lock(fd, F_WRLCK, 0) == 0)
                set_lock(fd, F_RDLCK, 0);
            else
            {
                existed = 1;
                set_lock(fd, F_RDLCK, 1);
            }
            mutex = calloc(1, sizeof *mutex);
            if (!mutex) { close(fd); set_last_error(ERROR_NOT_ENOUGH_MEMORY); goto fail; }
            mutex->name = utf8;
            mutex->fd = fd;
            utf8 = 0;
        }
    }
    else
    {
        mutex = calloc(1, sizeof *mutex);
        if (!mutex) { set_last_error(ERROR_NOT_ENOUGH_MEMORY); goto fail; }
        mutex->fd = -1;
    }
    handle = new_handle(mutex);
    if (!handle)
    {
        if (!mutex->handles) { if (mutex->fd >= 0) close(mutex->fd); free(mutex->name); free(mutex); }
        set_last_error(ERROR_NOT_ENOUGH_MEMORY);
        goto fail;
    }
    /* The initial ownership is the creator's only: an existing mutex is opened as it is. */
    if (!existed && initialOwner)
    {
        mutex->owner = thread_id();
        mutex->recursion = 1;
    }
    free(utf8);
    pthread_mutex_unlock(&s_lock);
    set_last_error(existed ? ERROR_ALREADY_EXISTS : 0);
    return handle;
fail:
    free(utf8);
    pthread_mutex_unlock(&s_lock);
    return 0;
}

int ReleaseMutex(intptr_t handle)
{
    int i, ok = 0;
    pthread_mutex_lock(&s_lock);
    i = handle_index(handle);
    if (i < 0)
        set_last_error(ERROR_INVALID_HANDLE);
    else if (s_handles[i]->owner != thread_id())
        set_last_error(ERROR_NOT_OWNER);
    else
    {
        if (--s_handles[i]->recursion == 0) s_handles[i]->owner = 0;
        ok = 1;
    }
    pthread_mutex_unlock(&s_lock);
    return ok;
}

/* Closing the last handle of a named mutex in this process closes its lock file, which lets the lock go. */
int CloseHandle(intptr_t handle)
{
    int i;
    Mutex *mutex;
    pthread_mutex_lock(&s_lock);
    i = handle_index(handle);
    if (i < 0)
    {
        pthread_mutex_unlock(&s_lock);
        set_last_error(ERROR_INVALID_HANDLE);
        return 0;
    }
    mutex = s_handles[i];
    s_handles[i] = 0;
    if (--mutex->handles == 0)
    {
        if (mutex->fd >= 0) close(mutex->fd);
        free(mutex->name);
        free(mutex);
    }
    pthread_mutex_unlock(&s_lock);
    return 1;
}

/* A drive is a mounted file system's root: a disk's is fixed, a memory one's a RAM disk, a network one's remote, an
   optical one's a CD-ROM; the kernel's own (proc, sys, ...) are no drives. */
uint32_t GetDriveTypeW(const uint16_t *rootPath)
{
    char *path = utf16_to_path(rootPath);
    struct stat st;
    struct statfs fs;
    uint32_t type = DRIVE_FIXED;
    if (!path) return DRIVE_NO_ROOT_DIR;
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode) || statfs(path, &fs) != 0)
    {
        free(path);
        return DRIVE_NO_ROOT_DIR;
    }
    free(path);
    switch ((unsigned long)fs.f_type)
    {
    case 0x01021994: /* tmpfs */
    case 0x858458f6: /* ramfs */
        type = DRIVE_RAMDISK; break;
    case 0x6969:     /* nfs */
    case 0x517B:     /* smb */
    case 0xFF534D42: /* cifs */
    case 0xFE534D42: /* smb2 */
    case 0x65735546: /* fuse */
        type = DRIVE_REMOTE; break;
    case 0x9660:     /* iso9660 */
    case 0x15013346: /* udf */
        type = DRIVE_CDROM; break;
    case 0x9fa0:     /* proc */
    case 0x62656572: /* sysfs */
    case 0x1cd1:     /* devpts */
    case 0x27e0eb:   /* cgroup */
    case 0x63677270: /* cgroup2 */
    case 0x64626720: /* debugfs */
    case 0x73636673: /* securityfs */
    case 0x6165676C: /* pstore */
    case 0xcafe4a11: /* bpf */
    case 0x74726163: /* tracefs */
    case 0x19800202: /* mqueue */
    case 0x958458f6: /* hugetlbfs */
    case 0x62656570: /* configfs */
    case 0x42494e4d: /* binfmt_misc */
    case 0x0187:     /* autofs */
    case 0x6e736673: /* nsfs */
        type = DRIVE_UNKNOWN; break;
    }
    return type;
}

int GetDiskFreeSpaceExW(const uint16_t *directory, uint64_t *freeBytesAvailable, uint64_t *totalBytes, uint64_t *totalFreeBytes)
{
    char *path = utf16_to_path(directory);
    struct statvfs fs;
    if (!path || statvfs(path, &fs) != 0)
    {
        set_last_error(ERROR_PATH_NOT_FOUND);
        free(path);
        return 0;
    }
    free(path);
    if (freeBytesAvailable) *freeBytesAvailable = (uint64_t)fs.f_bavail * fs.f_frsize;
    if (totalBytes) *totalBytes = (uint64_t)fs.f_blocks * fs.f_frsize;
    if (totalFreeBytes) *totalFreeBytes = (uint64_t)fs.f_bfree * fs.f_frsize;
    return 1;
}

/* As Mono's own file attributes on this machine: a directory, read-only where the owner may not write, hidden where
   the name starts with a dot, a link a reparse point; a plain file otherwise normal. */
uint32_t GetFileAttributesW(const uint16_t *fileName)
{
    char *path = utf16_to_path(fileName);
    const char *name;
    struct stat st, lst;
    uint32_t attributes;
    size_t n;
    if (!path || stat(path, &st) != 0)
    {
        set_last_error(errno == ENOTDIR ? ERROR_PATH_NOT_FOUND : ERROR_FILE_NOT_FOUND);
        free(path);
        return INVALID_FILE_ATTRIBUTES;
    }
    n = strlen(path);
    while (n > 1 && path[n - 1] == '/') path[--n] = 0;
    name = strrchr(path, '/');
    name = name ? name + 1 : path;
    if (S_ISDIR(st.st_mode))
        attributes = FILE_ATTRIBUTE_DIRECTORY;
    else
        attributes = 0;
    if (!(st.st_mode & S_IWUSR)) attributes |= FILE_ATTRIBUTE_READONLY;
    if (name[0] == '.') attributes |= FILE_ATTRIBUTE_HIDDEN;
    if (!attributes) attributes = FILE_ATTRIBUTE_NORMAL;
    if (lstat(path, &lst) == 0 && S_ISLNK(lst.st_mode)) attributes |= FILE_ATTRIBUTE_REPARSE_POINT;
    free(path);
    return attributes;
}

static char *s_dllDirectory;

/* Where a library named without a folder is looked for first (0: the default places again). */
int SetDllDirectoryW(const uint16_t *directory)
{
    char *dir = directory ? utf16_to_path(directory) : 0;
    if (directory && !dir) { set_last_error(ERROR_NOT_ENOUGH_MEMORY); return 0; }
    pthread_mutex_lock(&s_lock);
    free(s_dllDirectory);
    s_dllDirectory = dir;
    pthread_mutex_unlock(&s_lock);
    return 1;
}

/* A library is this machine's shared object, whatever its file is named (a Windows name's .dll too). */
intptr_t LoadLibraryW(const uint16_t *fileName)
{
    char *path = utf16_to_path(fileName);
    void *module = 0;
    if (!path) { set_last_error(ERROR_INVALID_PARAMETER); return 0; }
    if (!strchr(path, '/'))
    {
        pthread_mutex_lock(&s_lock);
        if (s_dllDirectory)
        {
            size_t n = strlen(s_dllDirectory) + strlen(path) + 2;
            char *inDir = malloc(n);
            if (inDir)
            {
                snprintf(inDir, n, "%s/%s", s_dllDirectory, path);
                module = dlopen(inDir, RTLD_NOW | RTLD_LOCAL);
                free(inDir);
            }
        }
        pthread_mutex_unlock(&s_lock);
    }
    if (!module) module = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    free(path);
    if (!module) set_last_error(ERROR_MOD_NOT_FOUND);
    return (intptr_t)module;
}

int FreeLibrary(intptr_t module)
{
    if (!module || dlclose((void *)module) != 0)
    {
        set_last_error(ERROR_INVALID_HANDLE);
        return 0;
    }
    return 1;
}

void *GetProcAddress(intptr_t module, const char *procName)
{
    void *proc;
    if (!module || !procName)
    {
        set_last_error(ERROR_INVALID_HANDLE);
        return 0;
    }
    proc = dlsym((void *)module, procName);
    if (!proc) set_last_error(ERROR_PROC_NOT_FOUND);
    return proc;
}

static char *trim(char *s)
{
    char *end;
    while (*s == ' ' || *s == '\t') s++;
    end = s + strlen(s);
    while (end > s && (end[-1] == ' ' || end[-1] == '\t' || end[-1] == '\r' || end[-1] == '\n')) *--end = 0;
    return s;
}

/* A setting file's (INI) value: the key's in the section (both matched without case), else the default; copied as far
   as the buffer holds (its size less the ending 0). Returns the characters copied. */
uint32_t GetPrivateProfileStringA(const char *section, const char *key, const char *defaultValue, char *returned, uint32_t size, const char *fileName)
{
    char line[4096], *path, *p;
    const char *value = defaultValue ? defaultValue : "";
    char *found = 0;
    FILE *file;
    int inSection = 0;
    size_t n;
    if (!returned || size == 0) return 0;
    path = fileName ? strdup(fileName) : 0;
    for (p = path; p && *p; p++)
        if (*p == '\\') *p = '/';
    file = path ? fopen(path, "r") : 0;
    free(path);
    if (!file) set_last_error(ERROR_FILE_NOT_FOUND);
    while (file && section && key && fgets(line, sizeof line, file))
    {
        char *text = trim(line), *eq;
        if (*text == '[')
        {
            char *close = strchr(text, ']');
            if (close) *close = 0;
            inSection = strcasecmp(trim(text + 1), section) == 0;
        }
        else if (inSection && *text != ';' && (eq = strchr(text, '=')))
        {
            *eq = 0;
            if (strcasecmp(trim(text), key) == 0)
            {
                found = strdup(trim(eq + 1));
                break;
            }
        }
    }
    if (file) fclose(file);
    if (found) value = found;
    n = strlen(value);
    if (n > size - 1) n = size - 1;
    memcpy(returned, value, n);
    returned[n] = 0;
    free(found);
    return (uint32_t)n;
}
