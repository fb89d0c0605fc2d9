/*
 * Sends DCON and Modbus commands over serial ports and TCP, and checks the replies, the error
 * codes and the events raised. LineModule builds a record for a module on port 1 and Dcon sends
 * one DCON string through it; each call returns 0 or an EError value. grades records the grade of
 * every EventCenter.doConfigEvent in order, and Announced collects modules from
 * EventCenter.FindIOEvent while a search runs. FaultyPeer starts a process that serves corrupted
 * replies on COM7. Each test starts from Utility.Init, and Dispose detaches the handler and
 * removes the COM0 and COM1 interfaces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    // Through the serial modules' stand-in (stubs/modsim.py, started by stubs/run.sh) on COM0
    // (backplane bus) and COM1 (RS-485 line with the modules of stubs/modules.conf).
    public class SerialTests : IDisposable
    {
        /// <summary>
        /// A new instance per test means this list only holds the grades of the current test, in
        /// the order the events fired.
        /// </summary>
        private readonly List<int> grades = new List<int>();

        public SerialTests()
        {
            Utility.Init();
            // doConfigEvent is static, so the handler is removed again in Dispose; otherwise
            // earlier instances would keep receiving events.
            EventCenter.doConfigEvent += OnConfigEvent;
        }

        public void Dispose()
        {
            EventCenter.doConfigEvent -= OnConfigEvent;
            IOAPI.removeInterface(0, 0);
            IOAPI.removeInterface(0, 1);
        }

        private void OnConfigEvent(int grade, string title, string message)
        {
            grades.Add(grade);
        }

        internal static CIO LineModule(short address, short protocol, int baudCode, short checksum)
        {
            CIO io = new CIO();
            io.usePort = 1;
            io.netAddress = address;
            io.useProtocol = protocol;
            io.useBaudrate = baudCode;
            io.useChecksum = checksum;
            // Every module record gets a 200 ms timeout on port 1; tests change usePort or
            // useProtocol afterwards when needed.
            io.useTimeout = 200;
            return io;
        }

        private static short Dcon(CIO io, string cmd, ref string rec)
        {
            short cnt = 0;
            short wT = 0;
            // The count and wait-time outputs are discarded; only the return code and the reply
            // text matter here.
            return IOAPI.doDCONCmd(io, new CmdDebug("test"), ref cnt, cmd, ref rec, ref wT);
        }

        [Fact]
        public void DconCommandWithAndWithoutChecksum()
        {
            string rec = string.Empty;
            Assert.True(IOAPI.uart_Create(1, 115200, 8, 0, 1));
            // A second create on the same port returns false, even with a different baud rate.
            Assert.False(IOAPI.uart_Create(1, 9600, 8, 0, 1));
            Assert.Equal(0, IOAPI.uart_Open(1));
            Assert.Equal(0, Dcon(LineModule(1, 0, 10, 0), "$01M", ref rec));
            Assert.Equal("!017017", rec);
            // A successful command raises exactly one NormalCmd event.
            Assert.Equal(new List<int> { (int)EPostEvent.NormalCmd }, grades);
            // No module answers at address 5, so the call times out and raises a NormalFailed
            // event.
            Assert.Equal((short)EError.Timeout, Dcon(LineModule(5, 0, 10, 0), "$05M", ref rec));
            Assert.Equal((int)EPostEvent.NormalFailed, grades[1]);

            // The checksum module at address 2 is reached after switching the open port to 9600
            // baud.
            Assert.Equal(0, IOAPI.uart_ChangeBaudrate(1, 9600));
            Assert.Equal(0, Dcon(LineModule(2, 0, 6, 1), "$02M", ref rec));
            Assert.Equal("!027060", rec);
            // a checksum module keeps still at a command without checksum
            Assert.Equal((short)EError.Timeout, Dcon(LineModule(2, 0, 6, 0), "$02M", ref rec));
            // a module without checksum refuses a command with one
            Assert.Equal(0, IOAPI.uart_ChangeBaudrate(1, 115200));
            Assert.Equal((short)EError.DataFormat, Dcon(LineModule(1, 0, 10, 1), "$01M", ref rec));
            Assert.Equal("?01", rec);
            CIO noPort = LineModule(1, 0, 10, 0);
            noPort.usePort = 7;
            // Port 7 was never opened, so the command fails with Connection instead of timing out.
            Assert.Equal((short)EError.Connection, Dcon(noPort, "$01M", ref rec));
            // a port that can't be opened is reported and left out
            Assert.Equal((short)EError.Connection, IOAPI.uart_Open(8));
            Assert.Null(IOAPI.GetClient(0, 8));
        }

        [Fact]
        public void ModbusRtuAndAscii()
        {
            byte[] rec = new byte[256];
            short cnt = 0;
            short wT = 0;
            // This overload creates and opens the port in one call.
            Assert.Equal(0, IOAPI.uart_Open(1, 115200, 8, 0, 1));
            CIO rtu = LineModule(3, 1, 10, 0);
            Assert.Equal(0, IOAPI.doModbusCmd(rtu, new CmdDebug("rtu"), 3, new byte[] { 3, 0x46, 0 }, ref cnt, rec, ref wT));
            // The name is read from offset 3 and cnt - 5 bytes long, leaving out the address,
            // function and sub-function bytes before it and the two CRC bytes after it; for 7024,
            // cnt is 9.
            Assert.Equal("7024", System.Text.Encoding.ASCII.GetString(rec, 3, cnt - 5));
            // each try of a command leaves the retry setting for the next one
            rtu.retry = 3;
            // an exception reply (function 0x83) is not the function asked
            Assert.Equal((short)EError.ModbusCmd, IOAPI.doModbusCmd(rtu, new CmdDebug("rtu"), 3, new byte[] { 3, 0x03, 0 }, ref cnt, rec, ref wT));
            // The failed call leaves retry at 3, as set before it.
            Assert.Equal(3, rtu.retry);

            CIO ascii = LineModule(4, 3, 10, 0);
            Assert.Equal(0, IOAPI.doModbusCmd(ascii, new CmdDebug("ascii"), 3, new byte[] { 4, 0x46, 7 }, ref cnt, rec, ref wT));
            Assert.Equal("A300", System.Text.Encoding.ASCII.GetString(rec, 3, (cnt - 3) / 2 - 3));
            string firmware = string.Empty;
            // GetFirmware over the ASCII protocol gives the same text as the raw request above.
            Assert.Equal(0, Protocol.GetFirmware(ascii, ref firmware));
            Assert.Equal("A300", firmware);
        }

        // A peer with a broken transmitter: a pseudo-terminal linked as COM7 that answers the
        // n-th frame it reads with the n-th of the given replies (hex).
        private static Process FaultyPeer(params string[] replies)
        {
            // The script opens a pseudo-terminal, makes it raw, links its slave side as COM7 in
            // the working directory and prints ready; then for each reply it reads once and writes
            // those bytes, and a final read keeps it alive until killed.
            ProcessStartInfo info = new ProcessStartInfo("python3", "-c \"import os,sys,tty\n" +
                "m,s=os.openpty();tty.setraw(s)\nos.path.lexists('COM7') and os.remove('COM7')\n" +
                "os.symlink(os.ttyname(s),'COM7');print('ready',flush=True)\n" +
                "for r in sys.argv[1:]:os.read(m,4096);os.write(m,bytes.fromhex(r))\nos.read(m,1)\" " +
                string.Join(" ", replies));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process peer = Process.Start(info);
            // Waiting for the ready line ensures the COM7 link exists before the test opens it.
            peer.StandardOutput.ReadLine();
            return peer;
        }

        private static string AsciiHex(string text)
        {
            // Each character becomes two hex digits with the separators removed, so "!0" becomes
            // "2130".
            return BitConverter.ToString(System.Text.Encoding.ASCII.GetBytes(text)).Replace("-", "");
        }

        [Fact]
        public void CorruptedRepliesAreRefused()
        {
            string rec = string.Empty;
            byte[] buf = new byte[256];
            short cnt = 0;
            short wT = 0;
            // "!017017" with checksum "00", RTU name "70" with CRC 0000, ASCII with LRC "00"
            Process peer = FaultyPeer(AsciiHex("!01701700\r"), "0146003730" + "0000", AsciiHex(":014600373000\r\n"));
            try
            {
                // The peer replies in turn, so the three requests must be sent in the order of the
                // replies: DCON, then RTU, then ASCII.
                Assert.Equal(0, IOAPI.uart_Open(7, 115200, 8, 0, 1));
                CIO io = LineModule(1, 0, 10, 1);
                io.usePort = 7;
                Assert.Equal((short)EError.ComCheckSum, Dcon(io, "$01M", ref rec));
                io.useProtocol = 1;
                // The same record is switched to protocol 1 and then 3, so only the framing
                // changes between the requests.
                Assert.Equal((short)EError.ModbusCRC, IOAPI.doModbusCmd(io, new CmdDebug("rtu"), 3, new byte[] { 1, 0x46, 0 }, ref cnt, buf, ref wT));
                io.useProtocol = 3;
                Assert.Equal((short)EError.ModbusCRC, IOAPI.doModbusCmd(io, new CmdDebug("ascii"), 3, new byte[] { 1, 0x46, 0 }, ref cnt, buf, ref wT));
            }
            finally
            {
                // Cleanup removes the COM7 interface, kills the peer if it has not exited and
                // deletes the link, even after a failed assertion.
                IOAPI.removeInterface(0, 7);
                if (!peer.HasExited)
                {
                    peer.Kill();
                }
                File.Delete("COM7");
            }
        }

        // the modules that EventCenter.FindIO announces while the search runs
        private static List<CIO> Announced(Action search, Action<CIO> onFind)
        {
            List<CIO> found = new List<CIO>();
            // The handler records each module before calling onFind, so a test can act in the
            // middle of a search.
            EventCenter.FindIOHandler handler = io => { found.Add(io); onFind(io); };
            EventCenter.FindIOEvent += handler;
            try
            {
                search();
            }
            finally
            {
                // Unsubscribing in finally keeps this handler off the static event after a search
                // throws.
                EventCenter.FindIOEvent -= handler;
            }
            return found;
        }

        [Fact]
        public void SearchComportFindsEachModuleOnce()
        {
            Utility.sOption = new SearchComportOption();
            Utility.sOption.portNumber = 1;
            Utility.sOption.startAddress = 1;
            Utility.sOption.endAddress = 5;
            Utility.sOption.useTimeout = 100;
            Utility.sOption.needChecksum = true;
            Utility.sOption.useRTU = true;
            // All three protocols are tried on addresses 1 to 5 with checksum allowed, yet each
            // answering module must be announced only once.
            Utility.sOption.useASCII = true;
            Assert.True(Utility.OpenCom(1));
            List<CIO> found = Announced(Utility.SearchComport, io => { });
            Utility.CloseCom(1);
            // Each entry holds the address as two hex digits, then ID, firmware, protocol, baud
            // code and checksum flag; address 5 has no module and is absent.
            Assert.Equal(new[] { "01 7017 A208 0 10 0", "02 7060 B103 0 6 1", "03 7024 A105 1 10 0", "04 7055 A300 3 10 0" },
                found.ConvertAll(io => string.Format("{0:X2} {1} {2} {3} {4} {5}", io.netAddress, io.module.ID, io.module.Firmware, io.useProtocol, io.useBaudrate, io.useChecksum)));
            // The four found modules are also registered as clients on port 1.
            Assert.Equal(4, IOAPI.GetClient(0, 1).Count);
            Assert.Equal(3, found[0].supportedProtocol);

            // the ASCII tries set the line format too, whatever the port was left at
            Assert.Equal(0, IOAPI.uart_Open(1, 115200, 8, 0, 2));
            Utility.sOption.startAddress = 4;
            Utility.sOption.useDCON = false;
            Utility.sOption.useRTU = false;
            Assert.True(Utility.OpenCom(1));
            // Only address 4 is tried, with ASCII alone, after the port was reopened with a
            // different last argument.
            Assert.Single(Announced(Utility.SearchComport, io => { }));
            Utility.CloseCom(1);
        }

        [Fact]
        public void StopSearchEndsTheSearchAfterTheCurrentAddress()
        {
            Utility.sOption = new SearchComportOption();
            Utility.sOption.startAddress = 1;
            Utility.sOption.endAddress = 4;
            Utility.sOption.useTimeout = 100;
            Utility.sOption.needChecksum = true;
            Assert.True(Utility.OpenCom(1));
            // StopSearch is called from inside the first announcement, so the search ends without
            // trying addresses 2 to 4.
            List<CIO> found = Announced(Utility.SearchComport, io => Utility.StopSearch());
            Assert.Single(found);
            Assert.False(Utility.SearchRun);
        }

        [Fact]
        public void SearchBackPlaneNamesEachCard()
        {
            List<CIO> found = Announced(Utility.SearchBackPlane, io => { });
            // Each entry holds slot, ID and module class; the card in slot 3 has an empty class.
            Assert.Equal(new[] { "0 8055 I8KDIO", "1 8088W I8088W", "2 8093W I8093W", "3 87089 " },
                found.ConvertAll(io => io.slotLocate + " " + io.module.ID + " " + io.module.moduleClass));

            short port = 5;
            Assert.True(Utility.OpenBackPlaneCom(ref port));
            // OpenBackPlaneCom sets the port through ref to 0, whatever was passed in.
            Assert.Equal(0, port);
            CIO card = new CIO();
            Assert.Equal("87089", Utility.SearchBackPlane(3, ref card));
            // For slot 5, which has no card, the lookup returns an empty ID.
            Assert.Equal("", Utility.SearchBackPlane(5, ref card));
            Utility.CloseBackPlaneCom();
        }

        private static Config_VW OnlineVWCard()
        {
            short port = 0;
            Assert.True(Utility.OpenBackPlaneCom(ref port));
            CIO io = new CIO();
            Assert.Equal("87089", Utility.SearchBackPlane(3, ref io));
            // The record filled for slot 3 becomes the card the configuration object talks to.
            return new Config_VW(io, false);
        }

        [Fact]
        public void ConfigVWOnline()
        {
            Config_VW vw = OnlineVWCard();
            Assert.Equal(0, vw.SetTriggerTime(12));
            Assert.Equal(0, vw.SetFreqIndex(3));
            short value = 0;
            Assert.Equal(0, vw.GetTriggerTime(ref value));
            Assert.Equal(12, value);
            Assert.Equal(0, vw.GetFreqIndex(ref value));
            Assert.Equal(3, value);
            float freq = 0;
            Assert.Equal(0, vw.ReadBoardChannelFreq(0, 1, ref freq));
            Assert.Equal(1611.0f, freq);
            // An RTD read on this card is refused with DataFormat.
            Assert.Equal((short)EError.DataFormat, vw.ReadBoard_Ch_RTD(1, 0, ref freq));

            vw.GetConfig();
            Assert.Equal(0x0A, vw.BaudRate);
            vw.Checksum = true;
            Assert.Equal(0, vw.UpdateModuleConfig());
            CmdDebug p = new CmdDebug("GetModuleConfig");
            byte type = 0, baud = 0, format = 0;
            // A fresh record for slot 3 is read back to confirm the update; its format byte is
            // 0x40 after checksum is enabled.
            Assert.Equal(0, Protocol.GetModuleConfig(OnlineVWCardIO(), ref p, ref type, ref baud, ref format));
            Assert.Equal(0x40, format);
            vw.StopBit = 2;
            Assert.Equal(0, vw.UpdateModuleConfig());
            // Setting two stop bits and updating leaves StopBit at 2.
            Assert.Equal(2, vw.StopBit);
        }

        private static CIO OnlineVWCardIO()
        {
            CIO io = new CIO();
            // This overload fills the record from the module in the given slot.
            Protocol.GetModuleName(3, ref io);
            return io;
        }

        [Fact]
        public void AutoConfigurationSendsWhatConfigVWSaved()
        {
            Document.Init();
            CIO io = new CIO();
            io.module.ID = "87089";
            io.slotLocate = 3;
            io.useBaudrate = 10;
            // Built from a hand-made record without an open port; the settings and the commands it
            // saves are what auto-configuration later replays.
            Config_VW vw = new Config_VW(io, true);
            vw.SetTriggerTime(7);
            vw.SetFreqIndex(2);
            vw.UpdateModuleConfig();
            vw.UpdateAutoConfigCmd();
            // Slot 5 is given a card although the backplane search finds none there, which is why
            // it ends as SLOTLOSTIO.
            Document.AddSlotAutoConfigCmd("AutoConfig_0.ini", 5, "87089", new System.Collections.ArrayList { "24VS021F" }, new System.Collections.ArrayList(), new System.Collections.ArrayList());
            Document.SaveSlotAutoConfigCmd("AutoConfig_0");

            int raised = 0;
            AutoConfig.AutoConfigEventHandler onDone = () => raised++;
            AutoConfig.AutoConfigEvent += onDone;
            try
            {
                // Init runs again so DoAutoConfiguration works from the file and not from what is
                // still in memory.
                Document.Init();
                AutoConfig.DoAutoConfiguration("AutoConfig_0.ini");
            }
            finally
            {
                AutoConfig.AutoConfigEvent -= onDone;
                File.Delete("AutoConfig_0.ini");
            }
            // Auto-configuration raises its event once per run.
            Assert.Equal(1, raised);
            AutoConfigStruct[] slots = Document.configArr;
            // Slot 3 gets three commands, each one reported as CMDOK.
            Assert.Equal(new System.Collections.ArrayList { "%0005400A00", "$00VS2", "$00G007" }, slots[3].DebugCmd);
            Assert.Equal(new System.Collections.ArrayList { AutoConfig.CMDOK, AutoConfig.CMDOK, AutoConfig.CMDOK }, slots[3].CmdExecuteStatus);
            Assert.Equal(AutoConfig.SLOTOK, slots[3].SlotStatus);
            Assert.Equal(AutoConfig.SLOTOK, slots[4].SlotStatus);
            Assert.Equal(AutoConfig.SLOTLOSTIO, slots[5].SlotStatus);

            short value = 0;
            Config_VW online = OnlineVWCard();
            Assert.Equal(0, online.GetTriggerTime(ref value));
            // Reading the card back shows the trigger time of 7 saved offline was applied.
            Assert.Equal(7, value);
        }

        [Fact]
        public void TcpLinkCarriesDcon()
        {
            // the stand-in's port, set in its modules.conf
            string setting = Array.Find(File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules.conf")), line => line.StartsWith("tcp "));
            // The setting line reads tcp followed by the port, so Substring(4) skips the four
            // characters of "tcp ".
            short port = Convert.ToInt16(setting.Substring(4));
            Assert.Equal(0, IOAPI.tcp_Open("127.0.0.1", port));
            try
            {
                CIO io = LineModule(1, 0, 10, 0);
                io.useInterface = (short)EInterface.TCPIP;
                // On the TCP interface usePort holds the TCP port number and not a COM number.
                io.usePort = port;
                string name = string.Empty;
                Assert.Equal(0, Protocol.GetModuleName(io, ref name));
                Assert.Equal("7017", name);
                string rec = string.Empty;
                // An unknown command gets a ? reply, reported as DataFormat.
                Assert.Equal((short)EError.DataFormat, Dcon(io, "$01X", ref rec));
                Assert.Equal("?01", rec);
            }
            finally
            {
                // The client's socket is closed before the interface is removed.
                IOAPI.GetClient((short)EInterface.TCPIP, port)._TCPPort.Close();
                IOAPI.removeInterface((int)EInterface.TCPIP, port);
            }
            // Nothing listens on local port 1, so opening it reports Connection.
            Assert.Equal((short)EError.Connection, IOAPI.tcp_Open("127.0.0.1", 1));
        }
    }
}
