/*
 * Applies a per-slot command list, loaded by Document.LoadAutoConfigCmd into Document.configArr,
 * to the modules found in backplane slots 0 to 7. DoAutoConfiguration opens BackPlaneComport at
 * 115200 baud, 8 data bits, no parity and one stop bit. It reads each slot's module ID through
 * Protocol.GetModuleName and compares it with the ID stored for that slot. Only slots whose IDs
 * match get their commands sent as DCON requests, and each reply is logged into the slot's
 * AutoConfigStruct with a CMD status code. Subscribers to AutoConfigEvent are called once the port
 * has been closed after a loaded file.
 */
using System;
using System.Collections;

namespace LANNOTRA
{
    public static class AutoConfig
    {
        /// <summary>
        /// Serial port used for the backplane scan; DoAutoConfiguration reads it at call time, so
        /// it must be set before the call.
        /// </summary>
        public static short BackPlaneComport = 0;
        /// <summary>
        /// Slot-level outcome codes stored in AutoConfigStruct.SlotStatus; DoAutoConfiguration
        /// itself assigns SLOTOK, SLOTEMPTY, SLOTLOSTIO and SLOTWRONGID.
        /// </summary>
        public static readonly short SLOTOK = 0;
        public static readonly short SLOTEMPTY = 1;
        public static readonly short SLOTFIRM = 2;
        public static readonly short SLOTCMDERR = 3;
        public static readonly short SLOTCMDFORMATERR = 4;
        public static readonly short SLOTCMDFAIL = 5;
        public static readonly short SLOTLOSTIO = 6;
        public static readonly short SLOTWRONGID = 7;
        public static readonly short SLOTINITFAIL = 8;
        public static readonly short SLOTADDRESSERR = 9;
        public static readonly short SLOTCMDCNTERR = 10;
        public static readonly short AUTODISABLE = 128;
        public static readonly short AUTOINITFAIL = 129;
        /// <summary>
        /// Per-command outcome codes stored in AutoConfigStruct.CmdExecuteStatus, one entry per
        /// configured command, in the same order as ConfigCmd.
        /// </summary>
        public static readonly short CMDOK = 0;
        public static readonly short CMDFAILED = 1;
        public static readonly short CMDNORESPONSE = 2;
        public static readonly short CMDNOEXECUTE = 3;
        public static readonly short CMDNOTSUPPORT = 4;
        public static readonly short CMDCHECKSUMERROR = 5;
        public delegate void AutoConfigEventHandler();
        /// <summary>
        /// Backing delegate for AutoConfigEvent; the event accessors only combine and remove
        /// handlers, and DoAutoConfiguration invokes this field directly.
        /// </summary>
        private static AutoConfigEventHandler AutoConfigEventHandle;

        public static event AutoConfigEventHandler AutoConfigEvent
        {
            add
            {
                AutoConfigEventHandle += value;
            }

            remove
            {
                AutoConfigEventHandle -= value;
            }
        }

        public static short CheckStr(int slot, int cIndex, ref string cmd, ref string resStr, ref byte schk, ref byte slen, ref byte head, ref byte resp, ref byte warn)
        {
            return 0;
        }

        /// <summary>
        /// Returns -1 for an empty file name, 0 when the file did not load or the port did not
        /// open, and otherwise the last status code seen: the last GetModuleName result, or the
        /// last doDCONCmd result when commands ran.
        /// </summary>
        public static short DoAutoConfiguration(string configFile)
        {
            short result = 0;
            string strTemp = string.Empty;
            string idString = string.Empty;
            if (configFile == string.Empty)
            {
                return -1;
            }
            // Nothing is scanned, and no event is raised, unless the command file loads; the
            // loader fills Document.configArr, which the loop below reads and updates in place.
            if (Document.LoadAutoConfigCmd(configFile))
            {
                Console.WriteLine("backplane port {0}\n", BackPlaneComport);
                try
                {
                    // uart_Open returns 0 on success; on any other value the scan is skipped, but
                    // the finally block still closes the port and the event is still raised.
                    if (IOAPI.uart_Open(BackPlaneComport, 115200, 8, (byte)EParity.None, (byte)EStopBit.One) == 0)
                    {
                        // Slots are scanned as 0 through 7 and configArr is indexed by the same
                        // number, so it must hold at least eight entries.
                        for (byte slot = 0; slot < 8; slot++)
                        {
                            CIO io = new CIO();
                            idString = string.Empty;
                            // The slot is selected before the name query so GetModuleName reaches
                            // the module in that slot; a nonzero result leaves idString empty, the
                            // same as an empty slot.
                            Platform.ChangeToSlot(slot);
                            result = Protocol.GetModuleName(slot, ref io);
                            if (result == 0)
                                idString = io.module.ID;
                            Console.WriteLine("scan ID = {0}\n", idString);
                            // A slot with no stored configuration gets a fresh AutoConfigStruct
                            // with no commands and is not configured further.
                            if (Document.configArr[slot] == null)
                            {
                                AutoConfigStruct newConfig = new AutoConfigStruct();
                                if (idString == string.Empty)
                                    newConfig.SlotStatus = SLOTOK;
                                else
                                {
                                    newConfig.SlotStatus = SLOTEMPTY;
                                }
                                Document.configArr[slot] = newConfig;
                                continue;
                            }
                            else if (idString == string.Empty)
                            {
                                // A configured slot where no module answered is marked SLOTLOSTIO
                                // and its commands are not sent, so its status lists stay as they
                                // were.
                                Document.configArr[slot].SlotStatus = SLOTLOSTIO;
                                continue;
                            }
                            else
                            {
                                strTemp = Document.configArr[slot].ID;
                                // A different module in a configured slot is marked SLOTWRONGID
                                // and skipped; a matching slot keeps its previous SlotStatus.
                                if (strTemp != idString)
                                {
                                    Document.configArr[slot].SlotStatus = SLOTWRONGID;
                                    continue;
                                }
                            }
                        
                            // One CMDNOEXECUTE placeholder is appended per command so the switch
                            // below can overwrite entry i; a command whose result falls into the
                            // code 16 or default branch keeps this placeholder.
                            short cmdCount = (short)Document.configArr[slot].ConfigCmd.Count;
                            for (int i = 0; i < cmdCount; i++)
                            {
                                Document.configArr[slot].CmdExecuteStatus.Add(CMDNOEXECUTE);
                            }
                            if (cmdCount > 0)
                            {
                                // The io object filled by GetModuleName is reused, but its
                                // addressing is reset for DCON over the backplane port with a 200
                                // ms timeout and no checksum.
                                io.module.ID = strTemp;
                                io.slotLocate = slot;
                                io.usePort = BackPlaneComport;
                                io.useProtocol = (short)EProtocol.DCON;
                                io.useTimeout = 200;
                                io.useChecksum = (short)ECheckSum.Disable;
                                Console.WriteLine("id = {0}", strTemp);
                                for (int i = 0; i < cmdCount; i++)
                                {
                                    short res1 = 0;
                                    short comport = 0;
                                    string cmdRcv = string.Empty;
                                    // Each ConfigCmd entry needs at least five characters: the
                                    // first two are a hex byte, the last three a trailer, and the
                                    // rest is the body; a non-hex pair makes Convert.ToInt16
                                    // throw, which leaves through the finally block.
                                    string cmdStr = (string)(Document.configArr[slot].ConfigCmd[i]);
                                    char lastChar = Convert.ToChar(Convert.ToInt16(cmdStr.Substring(cmdStr.Length - 3, 2), 16));
                                    char factoryChar = Convert.ToChar(Convert.ToInt16(cmdStr.Substring(0, 2), 16));
                                    // The sent command is the prefix byte as a character, then
                                    // "00", then the body. For example "41ABCD0Dx" gives
                                    // factoryChar 'A', body "ABCD" (length 9 minus 5 characters
                                    // from index 2) and cmd "A00ABCD".
                                    string cmd = factoryChar.ToString() + "00" + cmdStr.Substring(2, cmdStr.Length - 5);
                                    // ConfigDescrName is read at the same index as ConfigCmd, so
                                    // both lists must have the same length.
                                    CmdDebug cDebug = new CmdDebug((string)Document.configArr[slot].ConfigDescrName[i]);
                                    result = IOAPI.doDCONCmd(io, cDebug, ref comport, cmd, ref cmdRcv, ref res1);
                                    Console.WriteLine("slot[{0}] cmd{1}= {2} cmd={3}rec={4}", slot, i, cmdStr, cmd, cmdRcv);
                                    // The sent command and raw reply are appended for every
                                    // executed command, whatever its outcome.
                                    Document.configArr[slot].DebugCmd.Add(cmd);
                                    Document.configArr[slot].DebugRec.Add(cmdRcv);
                                    // A result of 0 counts as CMDOK unless the reply starts with "?"
                                    // or is a lone "!"; those, and DataFormat, count as CMDFAILED.
                                    // Timeout maps to CMDNORESPONSE and ComCheckSum to
                                    // CMDCHECKSUMERROR, while 16 and all other codes leave CMDNOEXECUTE.
                                    switch (result)
                                    {
                                        case (short)EError.NoError:
                                            if (cmdRcv.Substring(0, 1) == "?")
                                            {
                                                Document.configArr[slot].CmdExecuteStatus[i] = CMDFAILED;
                                                continue;
                                            }
                                            if ((cmdRcv.Substring(0, 1) == "!") && cmdRcv.Length == 1)
                                            {
                                                Document.configArr[slot].CmdExecuteStatus[i] = CMDFAILED;
                                                continue;
                                            }
                                            Document.configArr[slot].CmdExecuteStatus[i] = CMDOK;
                                            continue;
                                        case (short)EError.DataFormat:
                                            Document.configArr[slot].CmdExecuteStatus[i] = CMDFAILED;
                                            continue;
                                        case (short)EError.Timeout:
                                            Document.configArr[slot].CmdExecuteStatus[i] = CMDNORESPONSE;
                                            continue;
                                        case 16:
                                            continue;
                                        case (short)EError.ComCheckSum:
                                            Document.configArr[slot].CmdExecuteStatus[i] = CMDCHECKSUMERROR;
                                            break;
                                        default:
                                            continue;
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even when a command throws, so the backplane port is released before
                    // the exception leaves the method; in that case the event below is not raised.
                    IOAPI.uart_Close(BackPlaneComport);
                }
                // Invoked right after the port is closed, once per loaded file.
                AutoConfigEventHandle();
            }
            else
            {
                Console.WriteLine("Can not find {0}\n", configFile);
            }
            return result;
        }
    }

    /// <summary>
    /// Per-slot record held in Document.configArr: the expected module ID and command list come
    /// from the loaded file, while the status and debug lists are filled by DoAutoConfiguration.
    /// </summary>
    public class AutoConfigStruct
    {
        public short SlotStatus;
        public string ID = string.Empty;
        /// <summary>
        /// Command strings; ConfigDescrName holds a label at the same index for each.
        /// </summary>
        public ArrayList ConfigCmd = new ArrayList();
        /// <summary>
        /// DebugCmd and DebugRec grow in step, one sent command and one reply per executed command,
        /// and each run appends to them.
        /// </summary>
        public ArrayList DebugCmd = new ArrayList();
        public ArrayList DebugRec = new ArrayList();
        public ArrayList CmdExecuteStatus = new ArrayList();
        public ArrayList ConfigDescrName = new ArrayList();
        public ArrayList ConfigDescr = new ArrayList();
    }
}
