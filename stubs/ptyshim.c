/* Stand-in for a real serial port's modem lines (LD_PRELOAD library, built with
 * `gcc -shared -fPIC -O2 -o stubs/ptyshim.so stubs/ptyshim.c -ldl`).
 * Mono's SerialPort.Open() reads and sets the modem lines (TIOCMGET, TIOCMSET, TIOCMBIS,
 * TIOCMBIC); a pty has none and answers "Inappropriate ioctl for device". On a pty slave
 * this library makes only those four calls succeed (TIOCMGET reports DSR, CTS and CD up);
 * every other call goes to the real ioctl unchanged.
 * tcflush: on a real port, what the program waited out (BytesToWrite 0) has left the wire and an
 * output flush finds nothing; on a pty it still waits in the stand-in's read buffer and the flush
 * would drop it, so on a pty slave only the input half of a flush is done.
 * PTYSHIM_PORTS (optional, read at each listing): device paths separated by spaces, e.g.
 * "/dev/ttyUSB40 /dev/ttyUSB41". While it is set, a listing of /dev shows only those of its tty*
 * entries, so that a program probing every port (SerialPort.GetPortNames()) reaches the stand-ins
 * alone and never a real port or another run's device. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int is_pty(int fd)
{
    struct stat st;
    /* Unix98 pty slaves have majors 136 to 143. */
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) &&
           major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS ||
                     request == TIOCMBIC) && is_pty(fd)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CAR;
        errno = 0;
        return 0;
    }
    return rc;
}

int tcflush(int fd, int queue)
{
    static int (*real_tcflush)(int, int);

    if (!real_tcflush)
        real_tcflush = (int (*)(int, int))dlsym(RTLD_NEXT, "tcflush");
    if (queue != TCIFLUSH && is_pty(fd)) {
        if (queue == TCOFLUSH)
            return 0;
        queue = TCIFLUSH;
    }
    return real_tcflush(fd, queue);
}

static DIR *dev_dirs[8];

static int hidden(DIR *d, const char *name)
{
    const char *only = getenv("PTYSHIM_PORTS"), *p;
    char path[300];
    size_t n;
    int i, listing_dev = 0;

    for (i = 0; i < 8; i++)
        listing_dev |= dev_dirs[i] == d;
    if (!only || !listing_dev || strncmp(name, "tty", 3) != 0)
        return 0;
    n = snprintf(path, sizeof path, "/dev/%s", name);
    for (p = strstr(only, path); p; p = strstr(p + 1, path))
        if ((p == only || p[-1] == ' ') && (p[n] == 0 || p[n] == ' '))
            return 0;
    return 1;
}

DIR *opendir(const char *name)
{
    static DIR *(*real_opendir)(const char *);
    DIR *d;
    int i;

    if (!real_opendir)
        real_opendir = (DIR * (*)(const char *))dlsym(RTLD_NEXT, "opendir");
    d = real_opendir(name);
    if (d && (strcmp(name, "/dev") == 0 || strcmp(name, "/dev/") == 0))
        for (i = 0; i < 8; i++)
            if (!dev_dirs[i]) {
                dev_dirs[i] = d;
                break;
            }
    return d;
}

int closedir(DIR *d)
{
    static int (*real_closedir)(DIR *);
    int i;

    if (!real_closedir)
        real_closedir = (int (*)(DIR *))dlsym(RTLD_NEXT, "closedir");
    for (i = 0; i < 8; i++)
        if (dev_dirs[i] == d)
            dev_dirs[i] = NULL;
    return real_closedir(d);
}

struct dirent *readdir(DIR *d)
{
    static struct dirent *(*real_readdir)(DIR *);
    struct dirent *e;

    if (!real_readdir)
        real_readdir = (struct dirent * (*)(DIR *))dlsym(RTLD_NEXT, "readdir");
    do
        e = real_readdir(d);
    while (e && hidden(d, e->d_name));
    return e;
}

int readdir_r(DIR *d, struct dirent *entry, struct dirent **result)
{
    static int (*real_readdir_r)(DIR *, struct dirent *, struct dirent **);
    int rc;

    if (!real_readdir_r)
        real_readdir_r = (int (*)(DIR *, struct dirent *, struct dirent **))dlsym(RTLD_NEXT, "readdir_r");
    do
        rc = real_readdir_r(d, entry, result);
    while (rc == 0 && *result && hidden(d, (*result)->d_name));
    return rc;
}
