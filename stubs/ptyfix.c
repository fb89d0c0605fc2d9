/* STAND-IN helper, preloaded (LD_PRELOAD) into Mono so that System.IO.Ports.SerialPort works on
 * the pseudo-terminals of the serial modules' stand-in (modsim.py):
 * - the modem-signal ioctls (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC) fail on a pseudo-terminal with
 *   ENOTTY: they answer 0 (no signals);
 * - tcsetattr reports EINVAL when a pseudo-terminal drops the parity bit: ignored on a
 *   pseudo-terminal (major 136..143). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int ret;
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret < 0 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return ret;
}

int tcsetattr(int fd, int action, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    struct stat st;
    int ret;
    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    ret = real_tcsetattr(fd, action, t);
    if (ret < 0 && errno == EINVAL && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) &&
        major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143)
        return 0;
    return ret;
}
