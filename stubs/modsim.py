#!/usr/bin/env python3
"""STAND-IN for the serial I/O modules (a device, not rebuilt here).

Makes one pseudo-terminal per port and links it as COM0 and COM1 in the given directory, where
the program opens "COM" + n. COM0 is the backplane bus: the serial-bus card in the slot that
Platform.ChangeToSlot selected (the file slot.sel) answers DCON at address 00. COM1 is an RS-485
line with the modules of modules.conf. A module answers only at its own baud rate and line format
(read with termios on the master side), DCON with or without checksum, Modbus RTU (CRC) or ASCII
(LRC) with function 0x46. The line's DCON modules also answer DCON over TCP on the loopback port
that the conf's "tcp" line sets. Usage: modsim.py DIRECTORY [CONF]
"""
import os
import select
import socket
import sys
import termios
import time
import tty

SPEEDS = {termios.B1200: 3, termios.B2400: 4, termios.B4800: 5, termios.B9600: 6,
          termios.B19200: 7, termios.B38400: 8, termios.B57600: 9, termios.B115200: 10,
          termios.B230400: 12, termios.B921600: 13}
PROTOCOLS = {'DCON': 0, 'RTU': 1, 'ASCII': 3}


class Module:
    def __init__(self, address, ident, firmware, protocol, baud, checksum, values):
        self.address, self.ident, self.firmware = address, ident, firmware
        self.protocol, self.baud, self.checksum, self.values = protocol, baud, checksum, values
        self.type_code, self.data_format = 0x40, checksum << 6
        self.config_baud = baud
        self.trigger, self.freq_index = 0, 1


def load(conf):
    cards, line, tcp = {}, [], None
    for text in open(conf):
        f = text.split()
        if len(f) >= 4 and f[0] == 'slot' and not f[2].startswith('80'):
            values = dict(v.split('=') for v in f[5:])
            cards[int(f[1])] = Module(0, f[2], f[4] if len(f) > 4 else '', 0, 10, 0, values)
        elif len(f) == 7 and f[0] == 'line':
            line.append(Module(int(f[1], 16), f[2], f[3], PROTOCOLS[f[4]], int(f[5]), int(f[6]), {}))
        elif len(f) == 2 and f[0] == 'tcp':
            tcp = int(f[1])
    return cards, line, tcp


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return bytes([crc & 0xFF, crc >> 8])


def lrc(data):
    return (-sum(data)) & 0xFF


def dcon_sum(text):
    return '%02X' % (sum(text.encode()) & 0xFF)


def dcon(m, text, on_bus):
    """The reply to one DCON command (text without '\\r'), or None when the module keeps still."""
    if m.checksum:
        if len(text) < 3 or dcon_sum(text[:-2]) != text[-2:].upper():
            return None
        text = text[:-2]
    if len(text) < 3:
        return None
    lead, aa, body = text[0], text[1:3], text[3:]
    try:
        if int(aa, 16) != (0 if on_bus else m.address):
            return None
    except ValueError:
        return None
    reply = '?' + aa
    if lead == '$':
        if body == 'M':
            reply = '!' + aa + m.ident
        elif body == 'F':
            reply = '!' + aa + m.firmware
        elif body == '2':
            reply = '!%s%02X%02X%02X' % (aa, m.type_code, m.config_baud, m.data_format)
        elif body == 'P':
            reply = '!%s3%d' % (aa, m.protocol)
        elif m.values and body == 'G0':
            reply = '!%s%02d' % (aa, m.trigger)
        elif m.values and body.startswith('G0') and len(body) in (3, 4) and body[2:].isdigit():
            m.trigger = int(body[2:])
            reply = '!' + aa
        elif m.values and body == 'VS':
            reply = '!%s%d' % (aa, m.freq_index)
        elif m.values and len(body) == 3 and body[:2] == 'VS' and body[2] in '01234':
            m.freq_index = int(body[2])
            reply = '!' + aa
    elif lead == '%' and len(body) == 8 and all(c in '0123456789ABCDEFabcdef' for c in body):
        address, m.type_code, baud, m.data_format = [int(body[i:i + 2], 16) for i in range(0, 8, 2)]
        m.config_baud = baud & 0x3F
        if not on_bus:
            m.address = address
        reply = '!%02X' % address
    elif lead == '#' and m.values and len(body) == 3 and body in m.values:
        reply = '>%+.3f' % float(m.values[body])
    if m.checksum:
        reply += dcon_sum(reply)
    return reply + '\r'


def modbus(m, frame):
    """The reply bytes (without CRC/LRC) to one Modbus request of function 0x46, or None."""
    if len(frame) < 3 or frame[0] != m.address:
        return None
    if frame[1] != 0x46:
        return bytes([frame[0], frame[1] | 0x80, 0x01])
    data = {0x00: m.ident.encode(), 0x07: m.firmware.encode(),
            0x05: bytes([m.config_baud, 0, 1, m.protocol, 3])}.get(frame[2])
    if data is None:
        return bytes([frame[0], 0xC6, 0x01])
    return bytes(frame[:3]) + data


class Port:
    def __init__(self, directory, number):
        self.directory = directory
        self.master, self.slave = os.openpty()
        tty.setraw(self.slave)
        link = os.path.join(directory, 'COM%d' % number)
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(os.ttyname(self.slave), link)
        self.number, self.buf, self.last = number, b'', 0.0

    def modules(self, cards, line):
        attrs = termios.tcgetattr(self.master)
        baud = SPEEDS.get(attrs[5])
        if attrs[2] & (termios.CSTOPB | termios.PARENB):
            return []
        if self.number == 0:
            try:
                slot = int(open(os.path.join(self.directory, 'slot.sel')).read())
            except (OSError, ValueError):
                return []
            card = cards.get(slot)
            return [card] if card and baud == card.baud else []
        return [m for m in line if m.baud == baud]

    def receive(self, cards, line):
        data = os.read(self.master, 4096)
        now = time.time()
        if now - self.last > 0.1:
            self.buf = b''
        self.buf, self.last = self.buf + data, now
        while self.buf:
            buf, reply = self.buf, None
            modules = self.modules(cards, line)
            if buf[:1] in (b'$', b'#', b'%', b'@', b'~'):
                end = buf.find(b'\r')
                if end < 0:
                    return
                self.buf = buf[end + 1:]
                for m in modules:
                    if m.protocol == 0:
                        reply = reply or dcon(m, buf[:end].decode('ascii', 'replace'), self.number == 0)
                reply = reply.encode() if reply else None
            elif buf[:1] == b':':
                end = buf.find(b'\r\n')
                if end < 0:
                    return
                self.buf = buf[end + 2:]
                try:
                    frame = bytes.fromhex(buf[1:end].decode())
                except ValueError:
                    frame = b''
                if len(frame) > 1 and lrc(frame[:-1]) == frame[-1]:
                    for m in modules:
                        if m.protocol == 3:
                            reply = reply or modbus(m, frame[:-1])
                if reply:
                    reply = (':' + (reply + bytes([lrc(reply)])).hex().upper() + '\r\n').encode()
            elif len(buf) >= 4 and crc16(buf[:-2]) == buf[-2:]:
                self.buf = b''
                for m in modules:
                    if m.protocol == 1:
                        reply = reply or modbus(m, buf[:-2])
                if reply:
                    reply += crc16(reply)
            else:
                return
            if reply:
                os.write(self.master, reply)


def tcp_receive(conn, buffers, line):
    """DCON commands over TCP, each answered by the line's DCON module at its address."""
    data = conn.recv(4096)
    if not data:
        conn.close()
        del buffers[conn]
        return
    buffers[conn] += data
    while b'\r' in buffers[conn]:
        frame, buffers[conn] = buffers[conn].split(b'\r', 1)
        for m in line:
            reply = m.protocol == 0 and dcon(m, frame.decode('ascii', 'replace'), False)
            if reply:
                conn.sendall(reply.encode())
                break


def main():
    directory = sys.argv[1]
    conf = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), 'modules.conf')
    os.makedirs(directory, exist_ok=True)
    cards, line, tcp = load(conf)
    ports = {p.master: p for p in (Port(directory, 0), Port(directory, 1))}
    listener, buffers = None, {}
    if tcp:
        listener = socket.socket()
        listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
        listener.bind(('127.0.0.1', tcp))
        listener.listen()
    print('modsim: COM0, COM1 in', directory, 'TCP port', tcp, flush=True)
    while True:
        readable, _, _ = select.select(list(ports) + list(buffers) + ([listener] if listener else []), [], [])
        for fd in readable:
            if fd is listener:
                buffers[listener.accept()[0]] = b''
            elif fd in buffers:
                tcp_receive(fd, buffers, line)
            else:
                ports[fd].receive(cards, line)


if __name__ == '__main__':
    main()
