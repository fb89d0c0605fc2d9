/*
 * A command-line host that runs one verb per call: args[0] picks the verb, numeric arguments go
 * through Convert.ToInt16, and the exit code is 0 or 1. Library errors raised through
 * EventCenter.ExceptionEvent are printed for every verb, and Utility.Init runs before any verb.
 * The search verbs print each module as EventCenter.FindIOEvent reports it. The other verbs load a
 * plug-in, run auto-configuration from a file, read or write the VW card's settings, or ask a TCP
 * module for its name.
 */
using System;
using System.IO;
using LANNOTRA;

namespace Example
{
    //====================================================================
    //  The host's part: init, search, plug-in loading, auto-configuration
    //  and the VW card's settings, each verb printing what came back
    //====================================================================
    public static class Program
    {
        private static readonly string usage =
            "usage: Example.exe search PORT FIRST LAST | backplane | open SLOT | logger | autoconfig FILE\n" +
            "       | vw SLOT | vw SLOT offline TRIGGERTIME FREQINDEX | tcp HOST PORT ADDRESS";

        private static string LibraryPath(string dll)
        {
            // Plug-in DLLs are looked up beside the assembly that holds IOAPI, not in the working
            // directory.
            return Path.Combine(Path.GetDirectoryName(typeof(IOAPI).Assembly.Location), dll);
        }

        private static void PrintModule(CIO io)
        {
            Console.WriteLine("found slot {0} address {1:X2} ID {2} firmware {3} protocol {4} baud {5}",
                io.slotLocate, io.netAddress, io.module.ID, io.module.Firmware, io.useProtocol, io.useBaudrate);
        }

        // the backplane search; the card found in the slot, or null
        private static CIO SearchBackPlane(short slot)
        {
            CIO found = null;
            // The handler must be attached before the search because modules are reported only
            // through the event. found is read as soon as Utility.SearchBackPlane returns, so only
            // reports made during that call count; the last report for the slot wins. The
            // backplane and logger verbs pass -1 and ignore the result.
            EventCenter.FindIOEvent += io => { PrintModule(io); if (io.slotLocate == slot) found = io; };
            Utility.SearchBackPlane();
            return found;
        }

        public static int Main(string[] args)
        {
            EventCenter.ExceptionEvent += (source, msg) => Console.WriteLine("error: {0} ({1})", source, msg);
            // With no verb, the usage text is printed and the exit code is 1.
            if (args.Length == 0)
            {
                Console.WriteLine(usage);
                return 1;
            }
            Utility.Init();
            switch (args[0])
            {
                case "search":
                    Utility.sOption = new SearchComportOption();
                    Utility.sOption.portNumber = Convert.ToInt16(args[1]);
                    Utility.sOption.startAddress = Convert.ToInt16(args[2]);
                    Utility.sOption.endAddress = Convert.ToInt16(args[3]);
                    // All three options are set before the port is opened.
                    Utility.sOption.needChecksum = true;
                    Utility.sOption.useRTU = true;
                    Utility.sOption.useASCII = true;
                    EventCenter.FindIOEvent += PrintModule;
                    // The port is closed only if it was opened. Modules found are printed by the
                    // event handler, not from a return value.
                    if (Utility.OpenCom(Utility.sOption.portNumber))
                    {
                        Utility.SearchComport();
                        Utility.CloseCom(Utility.sOption.portNumber);
                    }
                    return 0;
                case "backplane":
                    SearchBackPlane(-1);
                    return 0;
                case "open":
                    CIO card = SearchBackPlane(Convert.ToInt16(args[1]));
                    // Exits with 1 when no card reports in the slot or its module entry names no
                    // plug-in DLL.
                    if (card == null || string.IsNullOrEmpty(card.module.moduleDLL))
                    {
                        Console.WriteLine("no plug-in for slot {0}", args[1]);
                        return 1;
                    }
                    return Utility.LoadIO(LibraryPath(card.module.moduleDLL), card, false) ? 0 : 1;
                case "logger":
                    SearchBackPlane(-1);
                    // The backplane search runs first, then the Logger class is loaded from
                    // LANNOTRA.dll in the LANNOTRA namespace.
                    return Utility.LoadDLL(LibraryPath("LANNOTRA.dll"), "LANNOTRA", "Logger") ? 0 : 1;
                case "autoconfig":
                    // PrintAutoConfig is subscribed first so it is called through AutoConfigEvent
                    // during the run.
                    AutoConfig.AutoConfigEvent += PrintAutoConfig;
                    AutoConfig.DoAutoConfiguration(args[1]);
                    return 0;
                case "vw":
                    return VW(Convert.ToInt16(args[1]), args);
                case "tcp":
                    CIO io = new CIO();
                    io.useInterface = (short)EInterface.TCPIP;
                    io.usePort = Convert.ToInt16(args[2]);
                    // The address is parsed as hex, so "1F" gives 31, while the port is decimal.
                    io.netAddress = Convert.ToInt16(args[3], 16);
                    io.useTimeout = 300;
                    string name = string.Empty;
                    // GetModuleName runs only when tcp_Open returned 0, because || short-circuits.
                    if (IOAPI.tcp_Open(args[1], io.usePort) != 0 || Protocol.GetModuleName(io, ref name) != 0)
                    {
                        Console.WriteLine("no answer from address {0} at {1}:{2}", args[3], args[1], args[2]);
                        return 1;
                    }
                    Console.WriteLine("address {0:X2} ID {1}", io.netAddress, name);
                    return 0;
            }
            Console.WriteLine(usage);
            return 1;
        }

        private static void PrintAutoConfig()
        {
            for (int slot = 0; slot < Document.configArr.Length; slot++)
            {
                AutoConfigStruct config = Document.configArr[slot];
                Console.WriteLine("slot {0} ID {1} status {2}", slot, config.ID, config.SlotStatus);
                for (int i = 0; i < config.CmdExecuteStatus.Count; i++)
                {
                    // DebugCmd and DebugRec may hold fewer entries than CmdExecuteStatus, so a
                    // missing entry prints as empty.
                    Console.WriteLine("  {0} [{1}] -> [{2}] status {3}", config.ConfigDescrName[i], config.DebugCmd.Count > i ? config.DebugCmd[i] : "",
                        config.DebugRec.Count > i ? config.DebugRec[i] : "", config.CmdExecuteStatus[i]);
                }
            }
        }

        private static int VW(short slot, string[] args)
        {
            CIO io = new CIO();
            // Offline mode touches no card: args[3] is the trigger time, args[4] is the frequency
            // index, and the slot's commands go to the file named after io.usePort, which is left
            // at the CIO default here.
            if (args.Length > 2 && args[2] == "offline")
            {
                io.module.ID = "87089";
                io.slotLocate = slot;
                io.useBaudrate = (int)EBaudrate.B115200;
                Config_VW offline = new Config_VW(io, true);
                offline.SetTriggerTime(Convert.ToInt16(args[3]));
                offline.SetFreqIndex(Convert.ToInt16(args[4]));
                offline.UpdateAutoConfigCmd();
                Console.WriteLine("slot {0} written to AutoConfig_{1}.ini", slot, io.usePort);
                return 0;
            }
            short port = 0;
            // OpenBackPlaneCom fills port and SearchBackPlane fills io; an empty string means
            // nothing answered in the slot. The search runs only if the port opened.
            if (!Utility.OpenBackPlaneCom(ref port) || Utility.SearchBackPlane(slot, ref io) == string.Empty)
            {
                Console.WriteLine("no card answers in slot {0}", slot);
                return 1;
            }
            Config_VW vw = new Config_VW(io, false);
            short triggerTime = 0;
            short freqIndex = 0;
            float freq = 0;
            // The values start at 0 and the getters' return codes are not checked, so a value that
            // fails to read prints as 0.
            vw.GetTriggerTime(ref triggerTime);
            vw.GetFreqIndex(ref freqIndex);
            vw.GetConfig();
            vw.ReadBoardChannelFreq(0, 0, ref freq);
            Console.WriteLine("ID {0} trigger time {1} frequency index {2} type code {3:X2} baud code {4:X2} board 0 channel 0 {5} Hz",
                vw.ID, triggerTime, freqIndex, vw.TypeCode, vw.BaudRate, freq);
            Utility.CloseBackPlaneCom();
            return 0;
        }
    }
}
