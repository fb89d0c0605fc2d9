/*
 * Wraps one VW module reached through a CIO connection and keeps two copies of its serial
 * settings: use* fields hold the committed values and tmp* fields hold values staged by the
 * property setters. UpdateModuleConfig sends the staged values to a DCON module and copies them
 * into the use* fields only on success, while GetConfig reads settings back from the device.
 * Trigger time and sample frequency index for module 87089 are set and read through VWProtocol,
 * and the board channel readers return single measurements. In offline mode no device is
 * contacted. writeList then keeps three command strings that are rebuilt after each change, and
 * UpdateAutoConfigCmd saves them with descriptive lines through Document.
 */
using System;

 
namespace LANNOTRA
{
    public class Config_VW
    {
        /// <summary>
        /// Connection used for every device call. The constructor sets its timeout to 3000, and the
        /// TimeOut property reads and writes it directly.
        /// </summary>
        private CIO gIO;
        /// <summary>
        /// Saved slot configuration from Document.configArr. It is replaced only when the saved
        /// entry's ID matches the connected module.
        /// </summary>
        private AutoConfigStruct offlineConfig = new AutoConfigStruct();
        /// <summary>
        /// Checksum flag held as 0 or 1. It fills bit 6 of the checksum byte, so 1 becomes 0x40 and
        /// 0 becomes 0x00.
        /// </summary>
        private byte useChecksum;
        private byte useNetAddress = 0X01;
        private byte useTypeCode = 0X40;
        private byte useBaudrate = 0X0A;
        private byte useProtocol;
        /// <summary>
        /// Last trigger time accepted by the device or cached offline. It feeds writeList[2] and
        /// the auto-config description.
        /// </summary>
        private short useTriggerTime;
        private short useFreqIndex = 1;



        /// <summary>
        /// Snapshots of the cached values, taken before a device call and written back when the
        /// call returns non-zero.
        /// </summary>
        private short tmpFreqIndex = 1;
        private short tmpTriggerTime;

        private bool parityChanged;
        private byte useParity;
        private byte useDataFormat;
        private byte supportedProtocol;

        private byte useDataBit = 8;
        private byte useStopBit = 1;

        /// <summary>
        /// Staged values set through the properties. They reach the device and the use* fields only
        /// in UpdateModuleConfig, and GetConfig refreshes them from the device.
        /// </summary>
        private byte tmpChecksum;
        private byte tmpNetAddress = 0X01;
        private byte tmpBaudrate = 0X0A;
        private byte tmpProtocol;
        private byte tmpParity;
        private byte tmpDataBit = 8;
        private byte tmpStopBit = 1;
        private byte tmpDataFormat;
        private byte tmpTypeCode = 0X40;
        
      
        /// <summary>
        /// When true, every device call is skipped and values are only cached. It is set once in
        /// the constructor.
        /// </summary>
        private bool OffLineFlag;
        /// <summary>
        /// configList and descrList are filled anew on every UpdateAutoConfigCmd call.
        /// </summary>
        private System.Collections.ArrayList configList = new System.Collections.ArrayList();
        private System.Collections.ArrayList descrList = new System.Collections.ArrayList();
        /// <summary>
        /// Three command strings in fixed order: index 0 holds the module configuration, 1 the
        /// frequency index and 2 the trigger time. After construction they are replaced by index
        /// and never appended.
        /// </summary>
        private System.Collections.ArrayList writeList = new System.Collections.ArrayList();

        /// <summary>
        /// Executing assembly name and version plus the protocol library version, filled in the
        /// constructor for callers to read.
        /// </summary>
        public string assemName = string.Empty;
        public string assemVer = string.Empty;
        public string protoVer = string.Empty;
        //////////////////////////////////////////////////////////////////////////	
        public Config_VW(CIO io,bool ifOffline)
        {
            System.Reflection.Assembly asemb = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName nameObj = asemb.GetName();

            assemName = nameObj.Name;
            assemVer = nameObj.Version.ToString();
            protoVer = Protocol.GetVersion();


            try
            {
                // Copies the connection's current settings into the committed fields. Online, only
                // tmpProtocol is synced here, so the other tmp* fields keep their field defaults
                // until GetConfig or a setter changes them, and UpdateModuleConfig compares
                // against those defaults if it runs first.
                useProtocol = (byte)io.useProtocol;
                tmpProtocol = useProtocol;
                useNetAddress = (byte)io.netAddress;
                useBaudrate = (byte)io.useBaudrate;
                useParity = (byte)io.useParity;
                useDataBit = (byte)io.useDataBit;
                useStopBit = (byte)io.useStopBit;

                gIO = io;
                gIO.useTimeout = 3000;
                OffLineFlag = ifOffline;
                if (OffLineFlag)
                {
                    // Restores saved settings only if this slot has a saved entry for the same
                    // module ID. Otherwise the checksum flag and data format start at zero.
                    if (Document.configArr[gIO.slotLocate] != null && Document.configArr[gIO.slotLocate].ID == gIO.module.ID)
                    {
                        offlineConfig = Document.configArr[gIO.slotLocate];
                        useTypeCode = 0X40;
                        tmpTypeCode = useTypeCode;
                        // Characters 6..7 of the first saved command are the baud code, and of
                        // characters 8..9, read as hex, bit 6 is taken as the checksum flag. This
                        // fails if the string is shorter than 10 characters, and the catch below
                        // then leaves the defaults.
                        byte checksum = Convert.ToByte(((string)offlineConfig.ConfigCmd[0]).Substring(8, 2), 16);
                        useBaudrate = Convert.ToByte(((string)offlineConfig.ConfigCmd[0]).Substring(6, 2), 16);
                        tmpBaudrate = useBaudrate;
                       
                        // For example, a saved byte of 0x40 gives flag 1, and 0x00 gives 0.
                        useChecksum = (byte)((checksum & 0X40) >> 6);
                        tmpChecksum = useChecksum;

                    }
                    else
                    {
                        byte checksum = 0X00;
                        useChecksum = (byte)((checksum & 0X40) >> 6);
                        tmpChecksum = useChecksum;
                        useDataFormat = 0x00;
                        tmpDataFormat = useDataFormat;

                    }
                }
               
                
                // Default commands in the writeList order. The Set, Get and Update methods
                // overwrite these positions by index, so they depend on these Adds having run,
                // which happens only if nothing above threw.
                writeList.Add("2501400A0021F");
                writeList.Add("24VS021F");
                writeList.Add("24G0021F");
              

            }
            catch (Exception ex)
            {
                // Errors are reported through EventCenter instead of being thrown, so a partly
                // built object is still returned. gIO stays null if the failure came before it was
                // assigned.
                EventCenter.Raise(ex.Message, "Init Lib Failed");
            }

        }
        /// <summary>
        /// Applies only to module ID 87089. For any other module it returns -1 and changes nothing.
        /// When online and the device rejects the value, the cached value falls back to
        /// tmpTriggerTime, the value held before the call.
        /// </summary>
        public short SetTriggerTime(short triggerTime)
        {
            short ret = -1;
            string useID = gIO.module.ID;
            // Offline the value is cached but ret stays -1, so callers get the same code as for an
            // unsupported module.
            if (useID == "87089")
            {
                CmdDebug CmdRecord = new CmdDebug("SetVW_TriggerTime");
                if (!OffLineFlag)
                {
                    tmpTriggerTime = useTriggerTime;
                    ret = VWProtocol.SetVW_TriggerTime(gIO, ref CmdRecord, triggerTime);
                    if (ret == 0)
                    {
                        useTriggerTime = triggerTime;
                    }
                    else
                        useTriggerTime = tmpTriggerTime;
                }
                else
                {
                    useTriggerTime = triggerTime;
                }
                if (gIO.slotLocate >= 0)
                {
                    // D2 pads to at least two digits: a trigger time of 5 gives "24G00521F", and
                    // 123 gives "24G012321F".
                    writeList[2] = string.Format("24G0{0:D2}21F", useTriggerTime);
                }
            }
            return ret;
        }
        /// <summary>
        /// Reads the trigger time from module 87089 and caches it. Offline it returns the cached
        /// value with -1. For other modules triggerTime is left untouched, yet writeList[2] is
        /// still refreshed from the cache. Exceptions are reported with the recorded command and
        /// reply instead of being thrown.
        /// </summary>
        public short GetTriggerTime(ref short triggerTime)
        {
            short ret = -1;
            string useID = gIO.module.ID;

            CmdDebug CmdRecord = new CmdDebug("GetVW_TriggerTime");
            try
            {
                if (useID == "87089")
                {
                    if (!OffLineFlag)
                    {
                        tmpTriggerTime = useTriggerTime;
                        ret = VWProtocol.GetVW_TriggerTime(gIO, ref CmdRecord,  ref triggerTime);
                        if (ret == 0)
                        {
                            useTriggerTime = triggerTime;
                        }
                        else
                            useTriggerTime = tmpTriggerTime;
                    }
                    else
                        triggerTime = useTriggerTime;

                }

                if (gIO.slotLocate >= 0)
                {
                    writeList[2] =string.Format("24G0{0:D2}21F",useTriggerTime);
                }

            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at GetTriggerTime" + CmdRecord.cmd + "===" + CmdRecord.rec);
            }
            return ret;

        }

        /// <summary>
        /// Same flow as SetTriggerTime for the frequency index: only module 87089 is handled,
        /// offline the value is cached and -1 is returned, and on a device failure the previous
        /// value is kept.
        /// </summary>
        public short SetFreqIndex(short freqIndex)
        {
            short ret = -1;
            string useID = gIO.module.ID;
            if (useID == "87089")
            {
                CmdDebug CmdRecord = new CmdDebug("SetVW_FreqIndex");
                if (!OffLineFlag)
                {
                    tmpFreqIndex = useFreqIndex;
                    ret = VWProtocol.SetVW_FreqIndex(gIO, ref CmdRecord, freqIndex);
                    if (ret == 0)
                    {
                        useFreqIndex = freqIndex;
                    }
                    else
                        useFreqIndex = tmpFreqIndex;
                }
                else
                {
                    useFreqIndex = freqIndex;
                }
                if (gIO.slotLocate >= 0)
                {
                    // The modulo keeps a single digit in the command: index 3 gives "24VS321F" and
                    // 7 gives "24VS221F". The cached value itself is not reduced.
                    writeList[1]=string.Format("24VS{0}21F",useFreqIndex%5);
                }
            }
            return ret;
        }
        /// <summary>
        /// Mirrors GetTriggerTime. It reads the index from module 87089 online, returns the cached
        /// one offline with -1, and refreshes writeList[1] in both cases when the slot is
        /// non-negative.
        /// </summary>
        public short GetFreqIndex(ref short freqIndex)
        {
            short ret = -1;
            string useID= gIO.module.ID;
            CmdDebug CmdRecord = new CmdDebug("GetVW_TriggerTime");
            try
            {
                if (useID == "87089")
                {
                    if (!OffLineFlag)
                    {
                        tmpFreqIndex = useFreqIndex;
                        ret = VWProtocol.GetVW_FreqIndex(gIO, ref CmdRecord,  ref freqIndex);
                        if (ret == 0)
                        {
                            useFreqIndex = freqIndex;
                        }
                        else
                            useFreqIndex = tmpFreqIndex;
                    }
                    else
                        freqIndex = useFreqIndex;
                }
                if (gIO.slotLocate >= 0)
                {
                    writeList[1]=string.Format("24VS{0}21F",useFreqIndex%5);
                }

            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at GetFreqIndex," + CmdRecord.cmd + "===" + CmdRecord.rec);
            }
            return ret;
        }
        /// <summary>
        /// Offline no request is sent: freq becomes 0 and the result is 0, the same code as a
        /// success. Online the VWProtocol result is returned as is.
        /// </summary>
        public short ReadBoardChannelFreq(short bIndex, short cIndex, ref float freq)
        {
            short ret = 0;
            // The label joins both indexes, for example board 1, channel 2 gives "VW_Board_1Ch_2".
            CmdDebug CmdRecord = new CmdDebug("VW_Board_" + bIndex.ToString() + "Ch_" + cIndex.ToString());
            if (!this.OffLineFlag)
            {
                ret = VWProtocol.GetVW_Board_Ch_Freq(gIO, ref CmdRecord,  bIndex, cIndex, ref freq);

            }
            else
                freq = 0.0f;
            return ret;
        }

        /// <summary>
        /// Sends the same VWProtocol request as ReadBoardChannelFreq and behaves the same offline.
        /// </summary>
        public short ReadBoard_Ch_Freq(short bIndex,short cIndex, ref float freq)
        {
            short ret = 0;
            CmdDebug CmdRecord = new CmdDebug("VW_Board_" + bIndex.ToString() + "Ch_" + cIndex.ToString());
            if (!this.OffLineFlag)
            {
                ret = VWProtocol.GetVW_Board_Ch_Freq(gIO, ref CmdRecord, bIndex, cIndex, ref freq);

            }
            else
                freq = 0.0f;
            return ret;
        }
        /// <summary>
        /// Thermistor reading for one board and channel. Offline it yields 0 with result 0, like
        /// the frequency readers.
        /// </summary>
        public short ReadBoard_Ch_Thermistor(short bIndex, short cIndex, ref float therm)
        {
            short ret = 0;
            CmdDebug CmdRecord = new CmdDebug("VW_Board_" + bIndex.ToString() + "Ch_" + cIndex.ToString());
            if (!this.OffLineFlag)
            {
                ret = VWProtocol.GetVW_Board_Ch_Thermistor(gIO, ref CmdRecord, bIndex, cIndex, ref therm);

            }
            else
                therm = 0.0f;
            return ret;
        }

        /// <summary>
        /// RTD reading, following the same online and offline pattern.
        /// </summary>
        public short ReadBoard_Ch_RTD(short bIndex, short cIndex, ref float rtd)
        {
            short ret = 0;
            CmdDebug CmdRecord = new CmdDebug("VW_Board_" + bIndex.ToString() + "Ch_" + cIndex.ToString());
            if (!this.OffLineFlag)
            {
                ret = VWProtocol.GetVW_Board_Ch_RTD(gIO, ref CmdRecord,  bIndex, cIndex, ref rtd);

            }
            else
                rtd = 0.0f;
            return ret;
        }
        /// <summary>
        /// Resistance reading, following the same pattern. The CmdDebug label names only the board
        /// and channel, not the kind of measurement.
        /// </summary>
        public short ReadBoard_Ch_Registor(short bIndex, short cIndex, ref float ohm)
        {
            short ret = 0;
            CmdDebug CmdRecord = new CmdDebug("VW_Board_" + bIndex.ToString() + "Ch_" + cIndex.ToString());
            if (!this.OffLineFlag)
            {
                ret = VWProtocol.GetVW_Board_Ch_Registor(gIO, ref CmdRecord,  bIndex, cIndex, ref ohm);

            }
            else
                ohm = 0.0f;
            return ret;
        }

        /// <summary>
        /// Rebuilds the two lists as parallel pairs, so entry i of configList is the key for entry
        /// i of descrList. Call the Get or Update methods first if writeList should reflect the
        /// latest values, since it is saved as it stands.
        /// </summary>
        public void UpdateAutoConfigCmd()
        {

            String[] FreqTable = { "0.400Hz~3KHz", "0.45KHz~1.2KHz", "0.8KHz~2KHz", "1.4KHz~3.5KHz", "2.4KHz~6KHz" };
            try
            {
                configList.Clear();
                descrList.Clear();
                configList.Add("ID");
                descrList.Add(gIO.module.ID);
                configList.Add("Firmware");
                descrList.Add(gIO.module.Firmware);
                configList.Add("MODULE_COMMUNICATION");
                // Baud rate and checksum text come from lookup tables indexed by the connection's
                // current codes, not by the cached use* fields. The address prints as two hex
                // digits, for example 1 as "01".
                descrList.Add(string.Format("Address({0:X2}) Baudrate({1}) Checksum({2})", gIO.netAddress, Var.BaudRateSelection[gIO.useBaudrate], Var.checksumStr[gIO.useChecksum]));

                configList.Add("VW_TRIGGERTIME");
                descrList.Add(string.Format("VW TRIGGER TIME{0}",useTriggerTime));
                configList.Add("VW_SELECT_SAMPLE_FREQENCY");
                // FreqTable has five entries, so useFreqIndex must be 0 to 4 here. A larger value
                // throws, the catch raises an event, and the lists keep only the pairs added
                // before it.
                descrList.Add(string.Format("VW SELECT SAMPLE FREQUENCY{0}", FreqTable[useFreqIndex]));
               
                // Only offline is the slot entry stored and saved. The names come from the port
                // number: port 3 gives "AutoConfig_3.ini" for the entry and "AutoConfig_3" for the
                // save.
                if (OffLineFlag)
                {
                    Document.AddSlotAutoConfigCmd("AutoConfig_" + gIO.usePort.ToString() + ".ini",
                         gIO.slotLocate, gIO.module.ID, writeList, configList, descrList);
                    Document.SaveSlotAutoConfigCmd("AutoConfig_" + gIO.usePort.ToString());
                }



            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at UpdateAutoConfigCmd");
            }

        }
        /// <summary>
        /// This is only online for protocol 0. Offline, it rebuilds writeList[0] from the held baud
        /// rate, data format and checksum.
        /// </summary>
        public void GetConfig()
        {

            short ret = 0;
            byte typeCode = 0x40;
            byte bt = 0;
            byte bytChecksum = 0;
            string showStr = String.Empty;
            CmdDebug CmdRecord = new CmdDebug("GetModuleConfig");
            try
            {

                if (!OffLineFlag)
                {
                    // Only DCON is read online. With any other protocol nothing changes.
                    if (useProtocol == (byte)EProtocol.DCON)
                    {
                        ret = Protocol.GetModuleConfig(gIO, ref CmdRecord, ref typeCode, ref bt, ref bytChecksum);
                        if (ret == 0)
                        {
                            // The device's type code is kept in useTypeCode, while tmpTypeCode is
                            // reset to 0x40 below.
                            useTypeCode = typeCode;
                            // The low six bits of bt are the baud code and the top two select
                            // parity and stop bits. For example, bt 0x8A gives baud 0x0A with even
                            // parity and one stop bit.
                            useBaudrate = (byte)(bt & 0X3F);
                            switch (bt & 0xC0)
                            {
                                case 0x00:
                                    useParity = (byte)EParity.None;
                                    tmpParity = (byte)EParity.None;
                                    useStopBit = (byte)EStopBit.One;
                                    tmpStopBit = (byte)EStopBit.One;
                                    break;
                                case 0x40:
                                    useParity = (byte)EParity.None;
                                    tmpParity = (byte)EParity.None;
                                    useStopBit = (byte)EStopBit.Two;
                                    tmpStopBit = (byte)EStopBit.Two;
                                    break;
                                case 0x80:
                                    useParity = (byte)EParity.Even;
                                    tmpParity = (byte)EParity.Even;
                                    useStopBit = (byte)EStopBit.One;
                                    tmpStopBit = (byte)EStopBit.One;
                                    break;
                                case 0xC0:
                                    useParity = (byte)EParity.Odd;
                                    tmpParity = (byte)EParity.Odd;
                                    useStopBit = (byte)EStopBit.One;
                                    tmpStopBit = (byte)EStopBit.One;
                                    break;
                            }
                           
                            tmpTypeCode = 0X40;
                            tmpBaudrate = (byte)(bt & 0X3F);
                            
                            // Only the staged checksum flag is taken from bit 6 of the returned
                            // byte. useChecksum, useNetAddress and useDataFormat keep their
                            // previous values.
                            tmpChecksum = (byte)((bytChecksum & 0X40) >> 6);
                            tmpDataFormat = 0x00;

                        }

                    }
                }
                else
                {
                    if (gIO.slotLocate >= 0)
                    {
                        // The data format fills the low bits and the checksum flag fills bit 6.
                        // Format 0 with checksum on gives 0x40.
                        bytChecksum = (byte)(useDataFormat + (useChecksum << 6));
                        // The layout is "25", then slot+2, type code, baud code and checksum byte
                        // as two hex digits each, then "21F". Slot 0, type 0x40, baud 0x0A and
                        // byte 0x40 give "2502400A4021F", and the constructor reads characters 6
                        // to 9 of this layout.
                        writeList[0]=string.Format("25{0:X2}{1:X2}{2:X2}{3:X2}21F",(gIO.slotLocate + 2),useTypeCode,useBaudrate,bytChecksum);
                    }

                }




            }
            catch (Exception ex)
            {
                // The message carries the last command and reply so a failed exchange can be
                // traced to its port.
                string showString = String.Format("ret ={0}, cmd = {1}, rec ={2} port = {3}", ret, CmdRecord.cmd, CmdRecord.rec, gIO.usePort);
                EventCenter.Raise(ex.Message, "000 Exception at GetConfig " + showString);
            }

        }
        //////////////////////////////////////////////////////////////////////////
        // Update Configuration

        public short UpdateModuleConfig()
        {
            // Returns 0 on success or when nothing changed, and configfail when the set command
            // fails or an exception occurs. It returns -1 when the address check after a change
            // fails.
            bool checkConfig = false;
            CmdDebug CmdRecord;
            byte bt = 0;
            short ret = 0;
            short ret1 = 0;
            byte bytChecksum = 0;

            try
            {

                if (!OffLineFlag)
                {
                    if (useProtocol == (byte)EProtocol.DCON)
                    {
                        CmdRecord = new CmdDebug("SetModuleConfig");
                        byte useChecksumByte = (byte)(useDataFormat + (useChecksum << 6));
                        bytChecksum = (byte)(tmpDataFormat + (tmpChecksum << 6));
                        // bt encodes the staged framing the way GetConfig decodes it. Two stop
                        // bits give 1; otherwise no, even and odd parity give 0, 2 and 3. Shifted
                        // left six places it becomes the top two bits of the baud byte, so baud
                        // 0x0A with even parity sends 0x8A.
                        if (tmpStopBit == (byte)EStopBit.Two)
                        {
                            bt = 0x01;
                        }
                        else
                        {
                            switch (tmpParity)
                            {
                                case (byte)EParity.None:
                                    bt = 0x00;
                                    break;
                                case (byte)EParity.Odd:
                                    bt = 0x03;
                                    break;
                                case (byte)EParity.Even:
                                    bt = 0x02;
                                    break;
                            }
                        }
                        // An address or checksum-byte change alone marks command type 0. A baud,
                        // checksum, parity or stop-bit change sets type 1, which wins when both
                        // apply because it is assigned second.
                        if (useChecksumByte != bytChecksum || tmpNetAddress != useNetAddress)
                        {
                            CmdRecord.cmdType = 0;
                            checkConfig = true;
                        }
                        if (tmpBaudrate != useBaudrate || tmpChecksum != useChecksum || tmpParity != useParity || tmpStopBit != useStopBit)
                        {
                            CmdRecord.cmdType = 1;
                            checkConfig = true;
                        }
                        if (checkConfig)
                        {
                            // The address, type code, combined baud byte and checksum byte are
                            // sent in one command. On failure nothing is committed.
                            ret = Protocol.SetModuleConfig(gIO, ref CmdRecord, tmpNetAddress, tmpTypeCode, (byte)(tmpBaudrate + (bt << 6)), bytChecksum);

                            if (ret != 0)
                            {
                                return (short)Var.Status.configfail;
                            }
                            else
                            {
                                // When the committed address was 0, the module is queried by name
                                // after the change. If that fails, the address is reported as 0,
                                // the error is logged with its code text, and -1 is returned
                                // without committing the staged values.
                                if (useNetAddress == 0)
                                {
                                    string moduleName = String.Empty;
                                    ret1 = Protocol.GetModuleName(gIO,  ref moduleName);
                                    if (ret1 != 0)
                                    {
                                        EventCenter.UpdateAddress(0x00);
                                        EventCenter.ConfigEvent((int)Var.enumEvent.Mistake, DateTime.Now.ToString() + " :: " + CmdRecord.cmdName + "Cmd=" + CmdRecord.cmd + "; Rec=" + CmdRecord.rec, "Error Code=" + ret1.ToString() + " (" + Var.ErrorCodeStr[ret1] + ")");
                                        return -1;
                                    }
                                    else
                                    {
                                        // Commits every staged value so the getters report what
                                        // the device accepted.
                                        useNetAddress = tmpNetAddress;
                                        useTypeCode = tmpTypeCode;
                                        useBaudrate = tmpBaudrate;
                                        useChecksum = tmpChecksum;
                                        useParity = tmpParity;
                                        useStopBit = tmpStopBit;
                                        useDataFormat = tmpDataFormat;
                                    }
                                }
                                else
                                {
                                    useNetAddress = tmpNetAddress;
                                    useTypeCode = tmpTypeCode;
                                    useBaudrate = tmpBaudrate;
                                    useChecksum = tmpChecksum;
                                    useParity = tmpParity;
                                    useStopBit = tmpStopBit;
                                    useDataFormat = tmpDataFormat;
                                }
                            }
                        }
                        // A protocol change is sent on its own, even when no other setting
                        // changed. If it fails, the old useProtocol is kept, but the method still
                        // returns 0.
                        if (tmpProtocol != useProtocol)
                        {
                            CmdRecord = new CmdDebug("SetModuleProtocol");
                            CmdRecord.cmdType = 1;
                            ret = Protocol.SetModuleProtocol(gIO, ref CmdRecord,  tmpProtocol);
                            if (ret == 0)
                            {
                                useProtocol = tmpProtocol;
                            }

                        }
                    }

                }
                else
                {
                    // Offline every staged value except the protocol is committed without device
                    // contact, and the checksum byte is built for writeList[0].
                    bytChecksum = (byte)(tmpDataFormat + (tmpChecksum << 6));
                    useNetAddress = tmpNetAddress;
                    useTypeCode = tmpTypeCode;
                    useBaudrate = tmpBaudrate;
                    useChecksum = tmpChecksum;
                    useParity = tmpParity;
                    useStopBit = tmpStopBit;
                    useDataFormat = tmpDataFormat;

                }

                // Runs online and offline whenever no early return happened. Online with nothing
                // changed, bytChecksum holds the staged byte computed above. Online with a
                // non-DCON protocol it stays 0.
                if (gIO.slotLocate >= 0)
                {
                    writeList[0]=string.Format("25{0:X2}{1:X2}{2:X2}{3:X2}21F",gIO.slotLocate + 2, useTypeCode, useBaudrate, bytChecksum);
                }


            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at UpdateModuleConfig");
                return (short)Var.Status.configfail;
            }
            return 0;

        }

        public int Firmware
        {
            // Converted from the module's firmware string by Utility.ToFirmware on every read.
            get { return Utility.ToFirmware(gIO.module.Firmware); }
        }
        public string ID
        {
            get { return gIO.module.ID; }
        }
        public short CommunicationInterface
        {
            get { return gIO.useInterface; }
        }
        public short Comport
        {
            get { return gIO.usePort; }
        }
        public short SupportProtocol
        {
            get { return gIO.supportedProtocol; }
        }
        /// <summary>
        /// Reading returns the committed value, while writing only stages it. A read right after a
        /// write therefore returns the old value until UpdateModuleConfig commits it. StopBit,
        /// Address, TypeCode, BaudRate, Checksum, DataFormat and CProtocol work the same way.
        /// </summary>
        public byte Parity
        {
            get { return useParity; }
            set { tmpParity = value; }
        }

        public byte DataBit
        {
            // Read from the connection rather than from useDataBit, and it has no setter.
            get { return (byte)gIO.useDataBit; }
        }
        public byte StopBit
        {
            get { return useStopBit; }
            set { tmpStopBit = value; }
        }
        public byte Address
        {
            get { return useNetAddress; }
            set { tmpNetAddress = value; }
        }
        public byte TypeCode
        {
            get { return useTypeCode; }
            set { tmpTypeCode = value; }
        }
        public byte BaudRate
        {
            get { return useBaudrate; }
            set { tmpBaudrate = value; }
        }
        public bool Checksum
        {
            get
            {
                // True only for exactly 1; any other stored value reads as false.
                if (useChecksum == 0x01)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    tmpChecksum = 0x01;
                }
                else
                {
                    tmpChecksum = 0x00;
                }
            }
        }
        public short TimeOut
        {
            // Passes straight to the connection, so a change applies to the next device call
            // without UpdateModuleConfig.
            get { return gIO.useTimeout; }
            set { gIO.useTimeout = value; }
        }
        public byte DataFormat
        {
            get { return useDataFormat; }
            set { tmpDataFormat = value; }

        }

        /// <summary>
        /// A staged protocol is sent only by UpdateModuleConfig, online and while the current
        /// protocol is DCON. Offline it is never committed.
        /// </summary>
        public byte CProtocol
        {
            get { return useProtocol; }
            set { tmpProtocol = value; }
        }
        public short SlotLocate
        {
            // A negative value skips every writeList update in this class.
            get { return gIO.slotLocate; }
        }
    }
}
