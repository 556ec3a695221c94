/*
 * Run-environment adapter, not a stand-in: Mono's System.IO.Ports sets and reads the modem lines
 * of every port it opens, and Linux pseudo-terminals (the socat pairs that tries and tests use as
 * serial lines) refuse those requests with ENOTTY, so Mono cannot open them. Loaded with
 * LD_PRELOAD, this gives each pseudo-terminal a line set of its own: DTR and RTS read back as they
 * were set, and no input line (CTS, DSR, DCD, RI) is raised, as on a port with nothing attached.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int lines[1024];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    int *bits = va_arg(args, int *);
    va_end(args);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real(fd, request, bits);
    if (result != -1 || errno != ENOTTY || fd < 0 || fd >= 1024 || !isatty(fd))
        return result;
    switch (request) {
    case TIOCMGET: *bits = lines[fd]; return 0;
    case TIOCMSET: lines[fd] = *bits; return 0;
    case TIOCMBIS: lines[fd] |= *bits; return 0;
    case TIOCMBIC: lines[fd] &= ~*bits; return 0;
    }
    errno = ENOTTY;
    return result;
}
