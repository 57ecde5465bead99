/* Stand-in for the modem-control lines of a real serial port, for runs against a pseudo-terminal.
 * Mono's SerialPort sets DTR/RTS (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC) and, for a baud rate with
 * no B-constant, a custom divisor (TIOCGSERIAL/TIOCSSERIAL); a pty refuses those ioctls, so
 * SerialPort.Open fails. Loaded with LD_PRELOAD, this makes exactly those ioctls succeed on a pty
 * slave (the lines are remembered per descriptor) and passes every other call through. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <linux/serial.h>

static int lines[1024];

static int is_pty(int fd) {
    struct stat st;
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...) {
    static int (*real)(int, unsigned long, ...);
    va_list ap; void *arg; int r, e, *bits, *l;
    va_start(ap, request); arg = va_arg(ap, void *); va_end(ap);
    if (!real) real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    r = real(fd, request, arg); e = errno;
    if (r == 0 || (e != ENOTTY && e != EINVAL) || fd < 0 || fd >= 1024 || !is_pty(fd)) { errno = e; return r; }
    bits = arg; l = &lines[fd];
    switch (request) {
    case TIOCMGET: *bits = *l | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; return 0;
    case TIOCMSET: *l = *bits & (TIOCM_DTR | TIOCM_RTS); return 0;
    case TIOCMBIS: *l |= *bits & (TIOCM_DTR | TIOCM_RTS); return 0;
    case TIOCMBIC: *l &= ~*bits; return 0;
    case TIOCGSERIAL: memset(arg, 0, sizeof(struct serial_struct)); ((struct serial_struct *)arg)->baud_base = 115200; return 0;
    case TIOCSSERIAL: return 0;
    }
    errno = e; return r;
}
