#!/usr/bin/env python3
"""Stand-in for the air-conditioning units on the RS-485 bus (TalbeNia, stubs/unit/).

The real units cannot be had, so this program plays them on a pseudo-terminal: indoor units
0x01, 0x02 and 0x05 (and one at each --indoor address) and outdoor unit 0xC8. It links the pty
as /dev/ttyS<n> (so Mono's SerialPort.GetPortNames lists it) and as COM<n> in the program's
working folder (Mono opens "COM" + n as a relative path), prints "READY /dev/ttyS<n>" and then, all at once:
  - sends monitoring frames (mode 0x20 indoor, 0x20/0x21 outdoor) about once a second, with
    values computed each tick from a small model of the units;
  - obeys remote-control frames (32 D0 addr B0 ...);
  - answers the indoor option writer (entry 0x0A, general 0x08, extend 0x09, reset 0xDF);
  - plays the EEPROM writer's outdoor side (write mode 0xE0, data echo 0xAE, 0xC3/0x3C, reset 0xDD);
  - sends the error history (0xF5 records) when asked with 0xF4;
  - runs refrigerant detection (outdoor mode 5) while toggled on by SIGUSR1 or --refrigerant.
Every answer is computed from the frame received and the units' state (Python 3 stdlib only).
The program's Mono needs ptyioctl.so preloaded (see ptyioctl.c) to open the pty as a port.
Frames: 32 SA DA MODE D0..D7 CS 34, CS = XOR of bytes 1..11.
"""
import argparse, fcntl, heapq, math, os, random, select, signal, sys, termios, time, tty

OUTDOOR, TOOL, D_RESET = 0xC8, 0xF1, 0xEE
FANF = (1.0, 0.7, 1.0, 1.3)                       # airflow factor of fan Auto/Low/Middle/High
FAN_CODE = {0x00: 0, 0x40: 1, 0x80: 2, 0xA0: 3}    # remote data[6] & 0xE0 -> fan
CAPACITY = {1: 28, 2: 36, 3: 56}                    # indoor capacity (x100 W) by product code
PAST_ERRORS = ((180, 21, 0x01), (1475, 34, OUTDOOR), (5210, 41, 0x02))  # (minutes ago, code, unit)


def xor(bs):
    c = 0
    for b in bs:
        c ^= b
    return c


def frame(sa, da, mode, data=()):
    body = bytes([sa, da, mode]) + bytes(data).ljust(8, b'\0')
    return bytes([0x32]) + body + bytes([xor(body), 0x34])


def b8(x):
    return max(0, min(255, int(round(x))))


def toward(cur, target, rate, step_max=None):
    d = (target - cur) * rate
    if step_max is not None:
        d = max(-step_max, min(step_max, d))
    return cur + d


class Indoor:
    def __init__(self, addr, code, options, power, mode, fan, setp, room):
        self.addr, self.code, self.options = addr, code, options
        self.power, self.mode, self.fan, self.set, self.room = power, mode, fan, setp, room
        self.pipe_in = self.pipe_out = room
        self.eev, self.thermo, self.quiet_until, self.next_announce = 0.0, False, 0.0, 0.0
        # 3 groups x (general, extend) x 5 bytes, distinct per unit; each nibble is a digit
        self.opts = {(g, p): bytearray(((addr + g + i) % 10) << 4 | ((3 * addr + 2 * g + p + i) % 10)
                                       for i in range(5)) for g in (1, 2, 3) for p in (0, 1)}

    def need(self):                    # how far the room is from what the unit wants, in degC
        return self.set - self.room if self.mode == 4 else self.room - self.set

    def step(self, air, rnd):
        if self.power and self.mode != 3:
            n = self.need()
            self.thermo = n > 0.5 or (self.thermo and n > -0.5)
        else:
            self.thermo = False
        heat = self.mode == 4
        if self.thermo:
            self.room = toward(self.room, self.set + (2 if heat else -2), 0.012 * FANF[self.fan])
            pin, pout = (42 + self.fan, 35) if heat else (6 + 0.6 * self.fan, 11)
            eev = min(480, 140 + 45 * abs(self.need()) + 25 * self.fan)
        else:
            self.room = toward(self.room, 0.5 * air + 12.5, 0.004)   # drifts toward the load
            pin = pout = self.room
            eev = 60 if self.power and heat else 0
        self.room += rnd.uniform(-0.06, 0.06)
        self.pipe_in = toward(self.pipe_in, pin, 0.15) + rnd.uniform(-0.4, 0.4)
        self.pipe_out = toward(self.pipe_out, pout, 0.12) + rnd.uniform(-0.4, 0.4)
        self.eev = max(0.0, toward(self.eev, eev, 0.2, 15) + (rnd.randint(-3, 3) if eev else 0))

    def monitoring(self):
        d0 = (0x80 if self.power else 0) | (self.mode & 7) << 4 | (self.fan & 7) << 1
        eev = int(self.eev)
        return frame(self.addr, OUTDOOR, 0x20, [d0, self.set, b8(2 * self.room), b8(self.pipe_in + 40),
                                                b8(self.pipe_out + 40), eev >> 8 & 0xFF, eev & 0xFF,
                                                0x01 if self.thermo else 0])

    def announce(self, to=0xFF):
        """Its entry frame: to every node when it announces itself, to the writer when asked."""
        return frame(self.addr, to, 0xEA, [self.code])


class Outdoor:
    def __init__(self, detect):
        self.hz, self.hp, self.lp, self.dis, self.meev, self.air = 0.0, 10.0, 10.0, 31.0, 0.0, 31.0
        self.refr, self.detect, self.t0, self.quiet_until = 92.0, False, time.monotonic(), 0.0
        self.charge = 92.0            # refrigerant amount the detection converges to
        self.valves = 0
        self.eeprom, self.written = bytearray(8208), 0
        self.wstate, self.last_tool, self.next_e0 = 'announce', 0.0, self.t0 + 0.8
        if detect:
            self.toggle_detect()

    def toggle_detect(self):
        self.detect = not self.detect
        if self.detect:
            self.refr = 45.0                    # detection starts low and climbs to the charge

    def minutes(self):                          # operating time counter, in minutes
        return 18234 + int((time.monotonic() - self.t0) / 60)

    def mode(self, units):
        if self.detect:
            return 5
        on = [u for u in units if u.power]
        return 2 if any(u.mode == 4 for u in on) else (1 if on else 0)

    def step(self, units, rnd):
        t = time.monotonic() - self.t0
        mode, anyon = self.mode(units), any(u.power for u in units)
        self.air = 31 + 1.5 * math.sin(t / 95.0)
        demand = sum(CAPACITY[u.code] * FANF[u.fan] * (0.5 + 0.2 * min(5, abs(u.need())))
                     for u in units if u.thermo)
        target = 60.0 if mode == 5 else (min(110.0, 28 + 0.5 * demand) if demand else 0.0)
        self.hz = max(0.0, toward(self.hz, target, 0.25, 4) + (rnd.uniform(-1, 1) if target else 0))
        if self.hz > 1:
            heat = mode == 2
            hp = (16 + 0.08 * self.hz) if heat else (14 + 0.09 * self.hz + 0.15 * (self.air - 30))
            lp = (7 - 0.03 * self.hz) if heat else (9.5 - 0.03 * self.hz)
            dis, meev = self.air + 25 + 0.35 * self.hz, (300 + 8 * self.hz) if heat else (400 + 10 * self.hz)
        else:                                       # stopped: pressures equalise
            hp = lp = 9 + 0.2 * (self.air - 25)
            dis, meev = self.air, 0
        self.hp = toward(self.hp, hp, 0.15) + rnd.uniform(-0.1, 0.1)
        self.lp = toward(self.lp, lp, 0.15) + rnd.uniform(-0.05, 0.05)
        self.dis = toward(self.dis, dis, 0.05) + rnd.uniform(-0.3, 0.3)
        self.meev = max(0.0, toward(self.meev, meev, 0.2, 40) + (rnd.randint(-4, 4) if meev else 0))
        if self.detect:
            self.refr = toward(self.refr, self.charge, 0.08) + rnd.uniform(-1.5, 1.5)
        running = self.hz > 1
        self.valves = ((0x01 if mode == 2 and 0 < self.hz < 40 else 0)                      # hot gas
                       | (0x02 if running and int(t) // 30 % 4 == 0 else 0)                 # oil gas
                       | (0x04 if running else 0) | (0x08 if self.hz > 60 else 0)           # comp1, comp2
                       | (0x10 if anyon else 0))                                            # comp3

    def monitoring(self, units):
        on = any(u.power for u in units)
        meev, ct3 = int(self.meev), (2.0 + 0.09 * self.hz) if on else 0.0
        room = sum(u.room for u in units) / len(units)
        return [frame(OUTDOOR, 0xFF, 0x20, [self.mode(units), b8(10 * self.hp), b8(10 * self.lp), b8(self.dis),
                                            b8(self.air + 40), b8(self.hz), 16, self.valves]),
                frame(OUTDOOR, 0xFF, 0x21, [meev >> 8 & 0xFF, meev & 0xFF, b8(10 * ct3), b8(room + 40),
                                            b8(self.refr)])]

    def history(self, units):
        """Error history: 4 entries of 10 bytes (EEPROMDataFormat, little-endian), newest first."""
        now, mode = self.minutes(), self.mode(units)
        valves = (self.valves & 0x01) | (0x02 if mode == 2 else 0) | (0x04 if self.hz > 1 else 0)
        entries = [(now, 0, OUTDOOR, 3, sum(CAPACITY[u.code] for u in units), self.dis, self.hp, self.lp, valves)]
        for ago, code, unit in PAST_ERRORS:      # the fault's signature on top of today's state
            dis = 118 if code == 34 else self.dis + 4
            lp = 1.8 if code == 41 else self.lp
            entries.append((max(0, now - ago), code, unit, 2 if mode == 2 else 1,
                            sum(CAPACITY[u.code] for u in units if u.power or u.addr == unit),
                            dis, self.hp + 1.2, lp, 0x04 | (0x02 if mode == 2 else 0)))
        records = []
        for idx, (tm, code, unit, cl, cap, dis, hp, lp, vb) in enumerate(entries):
            p = bytearray([tm & 0xFF, tm >> 8 & 0xFF, code, unit, cl, b8(cap), b8(dis), b8(10 * hp), b8(10 * lp), vb])
            for part in (0, 1):
                while True:
                    rec = frame(OUTDOOR, TOOL, 0xF5, [idx, part, 1] + list(p[5 * part:5 * part + 5]))
                    if tokenizer_safe(rec):
                        break
                    p[5 * part] = (p[5 * part] + 1) & 0xFF   # avoid a false early match (rare)
                records.append(rec)
        return records


def tokenizer_safe(rec):
    """PacketTokenizer.ProcessEEPROMPacket checks at every 0x34 byte; make sure no 0x34 inside
    the record closes it early with a matching checksum."""
    return not any(rec[k] == 0x34 and xor(rec[1:k - 1]) == rec[k - 1] for k in range(6, 13))


class Bus:
    def __init__(self, args):
        self.rnd = random.Random(args.port)
        self.units = [Indoor(0x01, 1, True, True, 1, 2, 24, 27.5),
                      Indoor(0x02, 2, True, False, 0, 0, 22, 25.5),
                      Indoor(0x05, 3, False, True, 3, 3, 25, 26.0)]
        self.units += [Indoor(a, 1, True, False, 0, 0, 23, 26.0) for a in args.indoor]
        self.by_addr = {u.addr: u for u in self.units}
        self.out = Outdoor(args.refrigerant)
        self.queue, self.seq, self.rx = [], 0, bytearray()
        self.pending_since, self.next_tick = None, time.monotonic()
        self.master, self.slave = os.openpty()
        tty.setraw(self.slave)                     # no echo, no line processing
        fl = fcntl.fcntl(self.master, fcntl.F_GETFL)
        fcntl.fcntl(self.master, fcntl.F_SETFL, fl | os.O_NONBLOCK)
        self.pts = os.ttyname(self.slave)

    def send(self, sender, data, delay=0.0):
        self.seq += 1
        heapq.heappush(self.queue, (time.monotonic() + delay, self.seq, sender, data))

    def quiet(self, sender, now):
        unit = self.out if sender == OUTDOOR else self.by_addr.get(sender)
        return unit is not None and now < unit.quiet_until

    def flush_due(self):
        now = time.monotonic()
        while self.queue and self.queue[0][0] <= now:
            _, _, sender, data = heapq.heappop(self.queue)
            if not self.quiet(sender, now):
                self.drop_unread(now)
                try:
                    os.write(self.master, data)       # one write() per frame
                except BlockingIOError:
                    pass

    def drop_unread(self, now):
        """Nobody reads the port (the program is not connected): after 2 s, throw away what
        waits on the slave side so the program does not get stale frames when it opens."""
        waiting = int.from_bytes(fcntl.ioctl(self.slave, termios.FIONREAD, b'\0\0\0\0'), sys.byteorder)
        if not waiting:
            self.pending_since = None
        elif self.pending_since is None:
            self.pending_since = now
        elif now - self.pending_since > 2.0:
            termios.tcflush(self.slave, termios.TCIFLUSH)
            self.pending_since = None
            if self.out.wstate == 'done':             # the writer has gone: announce for the next one
                self.out.wstate = 'announce'

    def periodic(self):
        now = time.monotonic()
        if now >= self.next_tick:
            self.next_tick = max(self.next_tick + 1.0, now - 0.5)
            for u in self.units:
                u.step(self.out.air, self.rnd)
            self.out.step(self.units, self.rnd)
            for i, u in enumerate(self.units):
                self.send(u.addr, u.monitoring(), 0.1 * i)
            for i, f in enumerate(self.out.monitoring(self.units)):
                self.send(OUTDOOR, f, 0.5 + 0.1 * i)
        for i, u in enumerate(self.units):
            if now >= u.next_announce and now >= u.quiet_until:
                u.next_announce = now + 2.0
                self.send(u.addr, u.announce(), 0.3 + 0.2 * i)
        out = self.out
        if out.wstate in ('ready', 'writing') and now - out.last_tool > 5.0:
            out.wstate = 'announce'                  # the writer went away
        if out.wstate == 'announce' and now >= out.next_e0 and now >= out.quiet_until:
            out.next_e0 = now + 1.0
            self.send(OUTDOOR, frame(OUTDOOR, TOOL, 0xE0))

    def feed(self, data):
        self.rx += data
        while True:
            start = self.rx.find(0x32)
            if start < 0:
                self.rx.clear()
                return
            del self.rx[:start]
            if len(self.rx) < 14:
                return
            f = bytes(self.rx[:14])
            if f[13] == 0x34 and xor(f[1:12]) == f[12]:
                del self.rx[:14]
                self.handle(f)
            else:
                del self.rx[:1]                      # bad checksum or framing: resync

    def handle(self, f):
        sa, da, mode, d = f[1], f[2], f[3], f[4:12]
        now = time.monotonic()
        unit = self.by_addr.get(da)
        if sa == 0xD0 and mode == 0xB0 and unit and not self.quiet(da, now):
            self.remote(unit, d)
        elif sa == TOOL and mode in (0x0A, 0x08, 0x09) and unit and unit.options and not self.quiet(da, now):
            self.option(unit, mode, d)
        elif sa == D_RESET and mode == 0xDF and d[0] == 0xAA and unit:
            unit.quiet_until, unit.next_announce = now + 1.0, now + 3.0   # restarts, then announces
            self.send(unit.addr, unit.announce(), 1.0)
        elif da != OUTDOOR or self.quiet(OUTDOOR, now):
            return
        elif sa == D_RESET and mode == 0xDD and d[0] == 0xAA:
            self.out.quiet_until = now + 1.0        # PCB reset: silent ~1 s, EEPROM kept
            self.out.wstate, self.out.next_e0 = 'announce', now + 2.0
            self.send(OUTDOOR, frame(OUTDOOR, TOOL, 0xE0), 1.0)
        elif sa == TOOL and mode == 0xF4:
            for i, rec in enumerate(self.out.history(self.units)):
                self.send(OUTDOOR, rec, 0.15 + 0.05 * i)
        elif sa == TOOL and mode in (0xE0, 0x9E):
            self.eeprom(f, now)

    def remote(self, u, d):
        # d = 1F 04 setTemp|fan mode power 21 00 00 (RemoconController.ExecuteRemocon)
        if d[4] & 0xF0 == 0xF0:
            u.power = True
        elif d[4] & 0xF0 == 0xC0:
            u.power = False
        if d[3] <= 4:                               # 0 Auto 1 Cool 2 Dry 3 Fan 4 Heat; vent modes kept
            u.mode = d[3]
        u.set = d[2] & 0x1F
        u.fan = FAN_CODE.get(d[2] & 0xE0, u.fan)
        self.send(u.addr, u.monitoring(), 0.05)

    def option(self, u, mode, d):
        # request: 32 F1 addr CMD op group d2..d6 00; CMD 0A entry, 08 general, 09 extend
        if mode == 0x0A:
            self.send(u.addr, u.announce(TOOL), 0.03)
            return
        op, group = d[0], d[1]
        if group not in (1, 2, 3) or op not in (0, 1):
            return
        part = u.opts[(group, mode - 0x08)]
        if op == 1:
            part[:] = d[2:7]
        self.send(u.addr, frame(u.addr, TOOL, 0x10 + mode, [0, group] + list(part)), 0.03)

    def eeprom(self, f, now):
        out = self.out
        out.last_tool = now
        if f[3] == 0xE0:                            # the writer answered the write-mode announcement
            if out.wstate == 'announce':
                out.wstate = 'ready'
        elif f[4] & 0x0F == 0x01:                   # data: offset (words) in byte4 high nibble + byte5
            offset = (f[4] >> 4) * 256 + f[5]
            addr = offset * 2
            if offset == 0:
                out.written = 0                     # packet 0 starts a new write
            for i in range(6):
                out.eeprom[addr + i] = f[11 - i]    # the view sends the bytes in reverse order
            out.written, out.wstate = max(out.written, addr + 6), 'writing'
            echo = [f[4], f[5]] + [out.eeprom[addr + 5 - i] for i in range(6)]
            self.send(OUTDOOR, frame(OUTDOOR, TOOL, 0xAE, echo), 0.02)
        elif f[4] == 0xC3:                          # completion: check the stored checksum
            ok = out.written > 0 and sum(out.eeprom[:out.written]) % 256 == 0
            self.send(OUTDOOR, frame(OUTDOOR, TOOL, 0xAE, [0xC3 if ok else 0x3C]), 0.02)
            out.wstate = 'done'

    def run(self):
        while True:
            self.periodic()
            now = time.monotonic()
            due = min([self.next_tick] + [q[0] for q in self.queue[:1]])
            r, _, _ = select.select([self.master], [], [], max(0.0, min(due - now, 0.1)))
            if r:
                try:
                    self.feed(os.read(self.master, 4096))
                except (BlockingIOError, OSError):
                    pass
            self.flush_due()
            self.drop_unread(time.monotonic())


def claim(path, target):
    """Link path -> target. A dangling link into /dev/pts is a leftover of ours and is replaced;
    anything else (a real device, a live link of another stand-in) is refused."""
    if os.path.islink(path) and os.readlink(path).startswith('/dev/pts/') and (
            os.readlink(path) == target or not os.path.exists(path)):
        os.unlink(path)
    elif os.path.lexists(path):
        sys.exit('units.py: %s exists (a device, or the link of a running stand-in); '
                 'pick another --port' % path)
    os.symlink(target, path)


def release(path, target):
    try:
        if os.readlink(path) == target:
            os.unlink(path)
    except OSError:
        pass


def main():
    ap = argparse.ArgumentParser(description='Stand-in for the air-conditioning units on the RS-485 bus.')
    ap.add_argument('--port', type=int, default=9, help='links /dev/ttyS<n> and COM<n> (default 9)')
    ap.add_argument('--dir', default='.', help="the program's working folder, where COM<n> goes")
    ap.add_argument('--refrigerant', action='store_true', help='start in refrigerant detection')
    ap.add_argument('--indoor', type=int, action='append', default=[],
                    help='one more indoor unit (4-way cassette, with option codes) at this address')
    args = ap.parse_args()
    bus = Bus(args)
    dev, com = '/dev/ttyS%d' % args.port, os.path.join(os.path.abspath(args.dir), 'COM%d' % args.port)

    def stop(signum, _frame):
        raise SystemExit(0)

    def toggle(signum, _frame):
        bus.out.toggle_detect()
        print('refrigerant detection %s' % ('on' if bus.out.detect else 'off'), file=sys.stderr, flush=True)

    for sig in (signal.SIGINT, signal.SIGTERM, signal.SIGHUP):
        signal.signal(sig, stop)
    signal.signal(signal.SIGUSR1, toggle)
    try:
        claim(dev, bus.pts)
        claim(com, bus.pts)
        print('READY %s' % dev, flush=True)
        bus.run()
    finally:                                    # only links that point at our pty are removed
        release(dev, bus.pts)
        release(com, bus.pts)


if __name__ == '__main__':
    main()
