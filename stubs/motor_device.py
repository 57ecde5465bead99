#!/usr/bin/env python3
"""Stand-in for the serial motor controller: plays the device on the far end of a pseudo-terminal.

Written from what the project's code sends and parses (Mellenia.PluginApi SerialPorts: PacketSerialSender,
PacketSerialReceiver, PacketSerialHelper.Checksum; Nodes: SerialPacketIo, PortScanner, the collectors,
the motor and simplified-serial nodes). Frames it understands (mode "packet", the default):
  short  [address, command, data, checksum]     command 126 (ShortPacketCommand.Maximum): identify -> 2 bytes (--id)
  long   [address, 127, count after address, command, payload..., checksum]
         command 0 (LongPacketCommand.Start): write register (payload reg>>7, reg&127, value>>7, value&127)
         command 1 (LongPacketCommand.Middle): read register (payload reg>>7, reg&127)      -> 1 byte
         (the payload may come as it is or split again into 0/1 + 7-bit pairs, as GetLongPacketBytes does)
  other short commands are motor commands: logged.
Answers go out as PacketSerialReceiver parses them: [address, n, (high bit, low 7 bits) x n, checksum],
checksum = sum of the bytes before it & 0x7F. Mode "dual"/"single": every byte is a simplified-serial
motor byte (dual: 0 stop, 1..127 motor 1, 128..255 motor 2; single: 0..255 = -1..1); they set the
registers the collectors read (register 5 = motor 1 and 4 = motor 2 in dual, 4 in single).
Every request is written, one line each, to --log. --control FILE is followed like `tail -f`:
lines `set REG VALUE` or `send BYTE...` act at once.
"""
import argparse, atexit, os, select, signal, sys, termios, time, tty

SPEEDS = {getattr(termios, n): int(n[1:]) for n in dir(termios) if n[1:].isdigit() and n[0] == 'B'}


def checksum(data):
    return sum(data) & 0x7F


def frame(address, data):
    out = [address, len(data)]
    for b in data:
        out += [b >> 7, b & 0x7F]
    return bytes(out + [checksum(out)])


class Device:
    def __init__(self, a, fd):
        self.a, self.fd, self.buf = a, fd, []
        self.regs = {int(r): int(v) for r, v in (s.split('=') for s in a.set)}
        self.log = open(a.log, 'a', buffering=1) if a.log else None

    def note(self, text):
        if self.log:
            self.log.write(text + '\n')

    def send(self, data):
        try:
            os.write(self.fd, bytes(data))
        except BlockingIOError:
            pass

    def line_speed(self):
        try:
            return SPEEDS.get(termios.tcgetattr(self.fd)[5])
        except termios.error:
            return None

    def feed(self, data):
        for b in data:
            if self.a.mode != 'packet':
                self.motor_byte(b)
            elif b >= 128:  # an address byte; the bytes after another address are not ours (buf None)
                self.buf = [b] if b == self.a.address else None
                if b != self.a.address:
                    self.note('other address=%d' % b)
            elif not self.buf:
                if self.buf is not None:
                    self.note('raw %d' % b)
            else:
                self.buf.append(b)
                size = self.buf[2] + 1 if self.buf[1] == 127 and len(self.buf) > 2 else 4
                if len(self.buf) >= 3 and len(self.buf) == size:
                    self.packet(self.buf)
                    self.buf = []

    def packet(self, p):
        if p[-1] != checksum(p[:-1]):
            return self.note('bad checksum ' + ' '.join(map(str, p)))
        if p[1] != 127:
            self.note('short address=%d command=%d data=%d' % tuple(p[:3]))
        else:
            self.note('long address=%d command=%d data=%s' % (p[0], p[3], ','.join(map(str, p[4:-1]))))
        baud = self.line_speed() if not self.a.tty else None
        if self.a.baud and baud and baud != self.a.baud:
            return self.note('ignored at %d baud' % baud)
        if p[1] != 127:
            if p[1] == 126:
                self.note('identify')
                self.send(frame(p[0], self.a.id))
            return
        command, payload = p[3], p[4:-1]
        words = {0: 4, 1: 2}.get(command)
        if words and len(payload) == 2 * words and all(x < 2 for x in payload[0::2]):
            payload = [h << 7 | l for h, l in zip(payload[0::2], payload[1::2])]
        if words is None or len(payload) != words:
            return
        register = payload[0] << 7 | payload[1]
        if command == 0:
            self.regs[register] = (payload[2] << 7 | payload[3]) & 0xFF
            self.note('write register=%d value=%d' % (register, self.regs[register]))
        else:
            self.note('read register=%d value=%d' % (register, self.regs.get(register, 0)))
            self.send(frame(p[0], [self.regs.get(register, 0)]))

    def motor_byte(self, b):
        unit = lambda v: round((v + 1) * 127.5)
        unpack = lambda x: 0.0 if 63 <= x <= 64 else x / 63.5 - 1
        if self.a.mode == 'single':
            self.regs[4] = b
        elif b == 0:
            self.regs[5] = self.regs[4] = unit(0)
        elif b < 128:
            self.regs[5] = unit(unpack(b - 1))
        else:
            self.regs[4] = unit(unpack(b - 128))
        self.note('raw %d register4=%d register5=%d' % (b, self.regs.get(4, 0), self.regs.get(5, 0)))

    def control(self, line):
        word = line.split()
        if word[:1] == ['set'] and len(word) == 3:
            self.regs[int(word[1])] = int(word[2])
        elif word[:1] == ['send']:
            self.send([int(x) for x in word[1:]])


def main():
    ap = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    ap.add_argument('--link', default='/tmp/ttyMellenia0', help='make a pty and point this symlink at it')
    ap.add_argument('--tty', help='use this existing tty instead (e.g. the far end of a socat pair)')
    ap.add_argument('--log', help='file that gets one line per request received')
    ap.add_argument('--mode', choices=['packet', 'dual', 'single'], default='packet')
    ap.add_argument('--address', type=int, default=128, help='packet-serial address (128..255)')
    ap.add_argument('--baud', type=int, default=9600, help='answer only at this line speed (0: any)')
    ap.add_argument('--id', default='1,0', help='the two bytes answered to command 126')
    ap.add_argument('--set', action='append', default=[], metavar='REG=VALUE', help='initial register')
    ap.add_argument('--emit', default='', help='bytes to send, comma separated (simplified-serial input)')
    ap.add_argument('--every', type=float, default=0.1, help='seconds between --emit sends')
    ap.add_argument('--control', help='file followed for "set REG VALUE" / "send BYTE..." lines')
    a = ap.parse_args()
    a.id = [int(x) for x in a.id.split(',')]
    if a.tty:
        fd = os.open(a.tty, os.O_RDWR | os.O_NOCTTY)
        tty.setraw(fd)
    else:
        fd, slave = os.openpty()  # the slave stays open here, so reads never fail while the program is away
        tty.setraw(slave)
        if os.path.lexists(a.link):
            os.unlink(a.link)
        os.symlink(os.ttyname(slave), a.link)
        signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
        atexit.register(os.unlink, a.link)
    os.set_blocking(fd, False)
    dev = Device(a, fd)
    emit = [int(x) for x in a.emit.split(',') if x]
    control = open(a.control, 'a+') if a.control else None
    if control:
        control.seek(0, os.SEEK_END)
    print('device ready on %s' % (a.tty or a.link), flush=True)
    next_emit = 0
    while True:
        if select.select([fd], [], [], 0.02)[0]:
            try:
                dev.feed(os.read(fd, 4096))
            except OSError:
                time.sleep(0.05)
        if emit and time.time() >= next_emit:
            dev.send(emit)
            next_emit = time.time() + a.every
        for line in control.readlines() if control else []:
            dev.control(line)


if __name__ == '__main__':
    try:
        main()
    except KeyboardInterrupt:
        sys.exit(0)
