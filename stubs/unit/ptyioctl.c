/*
 * ptyioctl.so - LD_PRELOAD helper for the unit stand-in (stubs/unit/units.py).
 *
 * Debian's Mono opens a serial port and then sets DTR/RTS through the modem-line
 * ioctls (TIOCMGET, then TIOCMSET; see set_signal in Mono's support/serial.c).
 * A pseudo-terminal has no modem lines, so the kernel answers ENOTTY and
 * SerialPort.Open fails with "Inappropriate ioctl for device".  This wrapper
 * forwards every ioctl unchanged; only when a modem-line request (TIOCMGET,
 * TIOCMSET, TIOCMBIS, TIOCMBIC) fails with ENOTTY or EINVAL on a pty slave does
 * it report success (TIOCMGET then reads DTR, RTS, CTS, DSR and CD as set).
 *
 * It also wraps tcsetattr: a pty has no parity, so the kernel drops PARENB, and
 * Debian's glibc then fails tcsetattr with EINVAL whenever nothing else changed.
 * That happens when the program closes the port and opens it again (Parity.Even);
 * the other settings were applied, so on a pty that EINVAL is reported as success.
 *
 * Build: gcc -shared -fPIC -O2 -o ptyioctl.so ptyioctl.c -ldl
 * Use:   LD_PRELOAD=/path/to/ptyioctl.so mono TalbeNia.exe
 * Preload it only into the program's (and the tests') Mono.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

static int is_pty(int fd)
{
    struct stat st;
    /* Unix98 pty slaves (/dev/pts/N) have majors 136..143. */
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
        && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc, saved;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    rc = real_ioctl(fd, request, arg);
    if (rc != -1)
        return rc;
    saved = errno;
    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
        && (saved == ENOTTY || saved == EINVAL) && is_pty(fd)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
        return 0;
    }
    errno = saved;
    return rc;
}

int tcsetattr(int fd, int action, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    int rc;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    rc = real_tcsetattr(fd, action, t);
    if (rc == -1 && errno == EINVAL && is_pty(fd)
        && (action == TCSANOW || action == TCSADRAIN || action == TCSAFLUSH))
        return 0;
    return rc;
}
