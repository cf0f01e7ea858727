/*
 * ptyshim: an LD_PRELOAD stand-in for the modem-line ioctls on a pseudo terminal.
 *
 * Mono's SerialPort sets and reads DTR/RTS (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) when it
 * opens a port. A pty has no modem lines, so those calls fail with ENOTTY and Open throws
 * "Inappropriate ioctl for device". This shim lets exactly those four calls succeed on a
 * terminal that refuses them (TIOCMGET then reports no lines set); every other call goes to
 * libc unchanged.
 *
 * Built by src/Workbench.csproj (stubs/device/device.targets) into libptyshim.so in the output
 * folder. Use: LD_PRELOAD=$PWD/libptyshim.so mono Workbench.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

typedef int (*ioctl_fn)(int, unsigned long, ...);

int ioctl(int fd, unsigned long request, ...)
{
    static ioctl_fn real_ioctl;
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (ioctl_fn)dlsym(RTLD_NEXT, "ioctl");

    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && (errno == ENOTTY || errno == EINVAL) && isatty(fd) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = 0;
        return 0;
    }
    return rc;
}
