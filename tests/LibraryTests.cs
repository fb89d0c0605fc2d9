/*
 * xUnit tests of the library parts that need no serial line: helper conversions, Modbus checksums,
 * module INI lookup, and offline VW configuration files. Parallel runs are turned off because the
 * file test changes the process's current directory and resets the shared static Document tables.
 */
using System;
using System.Collections;
using System.IO;
using LANNOTRA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANNOTRA.Tests
{
    // The library code that runs without a serial line.
    public class LibraryTests
    {
        [Fact]
        public void UtilityHelpers()
        {
            // Hex pads to the given width: 255 at width 4 gives "00FF" and at width 0 gives "FF",
            // while width 9 gives an empty string.
            Assert.Equal("00FF", Utility.Hex(255, 4));
            Assert.Equal("FF", Utility.Hex(255, 0));
            Assert.Equal("", Utility.Hex(255, 9));
            // "1.5" gives 0x105, with the major number in the high byte and the minor in the low
            // byte; "A2" is read as hex.
            Assert.Equal(0x105, Utility.ToFirmware("1.5"));
            Assert.Equal(0xA2, Utility.ToFirmware("A2"));
            // 6 is 0b0110, and the bits come least significant first, giving 0,1,1,0; BitToLong
            // turns them back into 6.
            byte[] bits = Utility.ToBitArray(6, 4);
            Assert.Equal(new byte[] { 0, 1, 1, 0 }, new byte[] { bits[0], bits[1], bits[2], bits[3] });
            Assert.Equal(6u, Utility.BitToLong(bits, 4));
            // 300 is clamped to 255, "7a" and "" fall back to "1", and leading zeros are dropped.
            Assert.Equal("255", Utility.GetValidAddress("300"));
            Assert.Equal("1", Utility.GetValidAddress("7a"));
            Assert.Equal("7", Utility.GetValidAddress("007"));
            Assert.Equal("1", Utility.GetValidAddress(""));
            // 0x3FC00000 is the IEEE 754 single-precision bit pattern of 1.5.
            Assert.Equal(0x3FC00000u, Utility.FloatToHex(1.5f));
        }

        [Fact]
        public void ModbusChecksumsOfKnownFrames()
        {
            byte[] frame = { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 };
            Assert.Equal(new byte[] { 0x84, 0x0A }, Modbus.CalculateCrc(frame, frame.Length));
            // The length argument 6 limits the CRC to the first six bytes, so the trailing 0xFF
            // does not count; the result is low byte first.
            Assert.Equal(new byte[] { 0x76, 0x87 }, Modbus.CalculateCrc(new byte[] { 0x11, 0x03, 0x00, 0x6B, 0x00, 0x03, 0xFF }, 6));
            // The bytes sum to 1+3+1 = 5, and the LRC is its two's complement, 0xFB.
            Assert.Equal(0xFB, Modbus.CalculateLrc(frame));
            Assert.Equal(frame, Modbus.ModbusASCIIToByte("010300000001"));
        }

        [Fact]
        public void ModuleIniNamesThePlugin()
        {
            CIO io = new CIO();
            Assert.True(Document.LoadModuleINI("8093W", ref io));
            Assert.Equal(3, io.module.cfCh);
            Assert.Equal("LANNOTRA.dll", io.module.moduleDLL);
            Assert.Equal("LANNOTRA", io.module.moduleNameSpace);
            Assert.Equal("I8093W", io.module.moduleClass);
            CIO unknown = new CIO();
            // An unknown ID gives false and leaves moduleDLL null.
            Assert.False(Document.LoadModuleINI("9999", ref unknown));
            Assert.Null(unknown.module.moduleDLL);
        }

        /// <summary>
        /// usePort 0 sends the offline file to AutoConfig_0.ini, and baud code 10 is 115200 in
        /// BaudRateSelection.
        /// </summary>
        private static CIO VWCard(short slot)
        {
            CIO io = new CIO();
            io.module.ID = "87089";
            io.module.Firmware = "B101";
            io.slotLocate = slot;
            io.usePort = 0;
            io.useBaudrate = 10;
            return io;
        }

        [Fact]
        public void ConfigVWOfflineWritesTheSlotsFile()
        {
            // The file is written relative to the current directory, so the test works in a fresh
            // temporary directory and restores and deletes it in finally.
            string dir = Path.Combine(Path.GetTempPath(), "lannotra-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string old = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                Document.Init();
                Config_VW vw = new Config_VW(VWCard(3), true);
                vw.Checksum = true;
                vw.BaudRate = 0x06;
                Assert.Equal(0, vw.UpdateModuleConfig());
                vw.SetTriggerTime(5);
                vw.SetFreqIndex(2);
                vw.UpdateAutoConfigCmd();
                // The second call must replace slot 3's commands rather than add to them, since
                // three commands are expected below.
                vw.UpdateAutoConfigCmd();

                // another slot is added beside the first one
                Config_VW second = new Config_VW(VWCard(4), true);
                second.UpdateAutoConfigCmd();

                // Clearing the tables makes the asserts below come only from what
                // LoadAutoConfigCmd reads back.
                Document.Init();
                Assert.True(Document.LoadAutoConfigCmd("AutoConfig_0.ini"));
                AutoConfigStruct slot3 = Document.configArr[3];
                Assert.Equal("87089", slot3.ID);
                Assert.Equal(new ArrayList { "250540064021F", "24VS221F", "24G00521F" }, slot3.ConfigCmd);
                Assert.Equal(5, slot3.ConfigDescrName.Count);
                Assert.Equal("VW_SELECT_SAMPLE_FREQENCY", slot3.ConfigDescrName[4]);
                Assert.Equal("Address(00) Baudrate(115200) Checksum(Disable)", slot3.ConfigDescr[2]);
                // Slot 4, where nothing was set, is written with trigger time and frequency index
                // 0, and slot 3's line is kept.
                Assert.Equal(new ArrayList { "2501400A0021F", "24VS021F", "24G0021F" }, Document.configArr[4].ConfigCmd);
                // Slots that were never written stay null.
                Assert.Null(Document.configArr[0]);

                // offline on a saved slot baud rate and checksum come back from its first command
                Config_VW saved = new Config_VW(VWCard(3), true);
                // A new offline object for a saved slot reads Checksum back from the file.
                Assert.True(saved.Checksum);
                saved.GetConfig();
                saved.UpdateAutoConfigCmd();
                Document.Init();
                Assert.True(Document.LoadAutoConfigCmd("AutoConfig_0.ini"));
                // After GetConfig and another write, slot 3's first command is unchanged, so the
                // saved settings survive the round trip.
                Assert.Equal("250540064021F", Document.configArr[3].ConfigCmd[0]);
                // A missing file gives false.
                Assert.False(Document.LoadAutoConfigCmd("missing"));
            }
            finally
            {
                Environment.CurrentDirectory = old;
                Directory.Delete(dir, true);
            }
        }
    }
}
