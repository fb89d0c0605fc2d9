using System;
using System.Text;

namespace LANNOTRA
{
    //====================================================================
    //  Name: Protocol
    //  Function: module queries and settings, one command each, sent by
    //            DCON (IOAPI.doDCONCmd) or Modbus (IOAPI.doModbusCmd,
    //            function 0x46) as the module's protocol says
    //  Return: 0 or the IOAPI error code
    //====================================================================
    public static class Protocol
    {
        // sub-functions of the Modbus function 0x46
        private const byte MODBUS_NAME = 0x00;
        private const byte MODBUS_COMMUNICATION = 0x05;
        private const byte MODBUS_FIRMWARE = 0x07;

        public static string GetVersion()
        {
            return IOAPI.GetVersion();
        }

        //====================================================================
        //  Name: SendDCONCmd()
        //  Function: send one DCON command; a reply that does not start with
        //            '!' or '>' is a DataFormat error
        //  Output: rec: the reply without checksum
        //====================================================================
        internal static short SendDCONCmd(CIO io, CmdDebug p, string cmd, ref string rec)
        {
            short readCnt = 0;
            short wT = 0;
            p.cmd = cmd;
            short ret = IOAPI.doDCONCmd(io, p, ref readCnt, cmd, ref rec, ref wT);
            p.rec = rec;
            p.responseTime = wT;
            if (ret == 0 && (rec.Length < 3 || (rec[0] != '!' && rec[0] != '>')))
            {
                ret = (short)EError.DataFormat;
            }
            return ret;
        }

        //====================================================================
        //  Name: SendModbusCmd()
        //  Function: send one Modbus request of function 0x46
        //  Output: data: the reply's bytes after the echoed request, without
        //            CRC or LRC
        //====================================================================
        private static short SendModbusCmd(CIO io, CmdDebug p, byte subFunction, ref byte[] data)
        {
            byte[] request = new byte[] { (byte)io.netAddress, 0x46, subFunction };
            byte[] recBuf = new byte[1024];
            short readCnt = 0;
            short wT = 0;
            p.cmd = String.Format("{0:X2} {1:X2} {2:X2}", request[0], request[1], request[2]);
            short ret = IOAPI.doModbusCmd(io, p, (short)request.Length, request, ref readCnt, recBuf, ref wT);
            p.responseTime = wT;
            if (ret != 0)
            {
                return ret;
            }
            int count = (io.useProtocol == (short)EProtocol.ModbusRTU) ? readCnt - 2 : (readCnt - 3) / 2;
            if (count < request.Length || recBuf[2] != subFunction)
            {
                return (short)EError.ModbusCmd;
            }
            data = new byte[count - request.Length];
            Array.Copy(recBuf, request.Length, data, 0, data.Length);
            return ret;
        }

        private static string Address(CIO io)
        {
            return Utility.Hex(io.netAddress, 2);
        }

        //====================================================================
        //  Name: GetText()
        //  Function: a text that a module reports: DCON $AA(letter) ->
        //            !AA(text); Modbus 0x46/(subFunction) -> text bytes
        //====================================================================
        private static short GetText(CIO io, CmdDebug p, string letter, byte subFunction, ref string text)
        {
            if (io.useProtocol == (short)EProtocol.DCON)
            {
                string rec = String.Empty;
                short ret = SendDCONCmd(io, p, "$" + Address(io) + letter, ref rec);
                if (ret == 0)
                {
                    text = rec.Substring(3);
                }
                return ret;
            }
            byte[] data = null;
            short res = SendModbusCmd(io, p, subFunction, ref data);
            if (res == 0)
            {
                text = Encoding.ASCII.GetString(data);
            }
            return res;
        }

        //====================================================================
        //  Name: GetModuleName(CIO io, ref string name)
        //  Function: DCON $AAM; Modbus 0x46/0x00
        //====================================================================
        public static short GetModuleName(CIO io, ref string name)
        {
            return GetText(io, new CmdDebug("GetModuleName"), "M", MODBUS_NAME, ref name);
        }

        //====================================================================
        //  Name: GetModuleName(short slot, ref CIO io)
        //  Function: fill io for the card in a backplane slot (backplane port,
        //            address 0, DCON, 115200) and read its name into
        //            io.module.ID; the slot must be selected
        //====================================================================
        public static short GetModuleName(short slot, ref CIO io)
        {
            io.usePort = (short)((Utility.OSPlatform == Platforms.enmWinCE || Utility.OSPlatform == Platforms.enmWinCE5) ? 1 : 0);
            io.slotLocate = slot;
            io.netAddress = 0;
            io.useInterface = (short)EInterface.COM;
            io.useProtocol = (short)EProtocol.DCON;
            io.useBaudrate = (int)EBaudrate.B115200;
            io.useDataBit = 8;
            io.useParity = (short)EParity.None;
            io.useStopBit = (short)EStopBit.One;
            io.useChecksum = (short)ECheckSum.Disable;
            io.useTimeout = 200;
            string name = String.Empty;
            short ret = GetModuleName(io, ref name);
            if (ret == 0)
            {
                io.module.ID = name;
            }
            return ret;
        }

        //====================================================================
        //  Name: GetFirmware()
        //  Function: DCON $AAF; Modbus 0x46/0x07
        //====================================================================
        public static short GetFirmware(CIO io, ref string firmware)
        {
            return GetText(io, new CmdDebug("GetFirmware"), "F", MODBUS_FIRMWARE, ref firmware);
        }

        //====================================================================
        //  Name: GetModuleConfig()
        //  Function: DCON $AA2 -> !AATTCCFF (type code, baud code with the
        //            parity/stop-bit mode in its top bits, data format)
        //====================================================================
        public static short GetModuleConfig(CIO io, ref CmdDebug p, ref byte typeCode, ref byte baudrate, ref byte checksum)
        {
            string rec = String.Empty;
            short ret = SendDCONCmd(io, p, "$" + Address(io) + "2", ref rec);
            if (ret != 0)
            {
                return ret;
            }
            try
            {
                typeCode = Convert.ToByte(rec.Substring(3, 2), 16);
                baudrate = Convert.ToByte(rec.Substring(5, 2), 16);
                checksum = Convert.ToByte(rec.Substring(7, 2), 16);
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "GetModuleConfig reply " + rec);
                return (short)EError.DataFormat;
            }
            return ret;
        }

        //====================================================================
        //  Name: SetModuleConfig()
        //  Function: DCON %AANNTTCCFF -> !NN
        //====================================================================
        public static short SetModuleConfig(CIO io, ref CmdDebug p, byte newAddress, byte typeCode, byte baudrate, byte checksum)
        {
            string rec = String.Empty;
            string cmd = "%" + Address(io) + String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", newAddress, typeCode, baudrate, checksum);
            return SendDCONCmd(io, p, cmd, ref rec);
        }

        //====================================================================
        //  Name: GetModuleProtocol()
        //  Function: DCON $AAP -> !AASC (S: supported protocols, C: protocol
        //            in use)
        //====================================================================
        public static short GetModuleProtocol(CIO io, ref CmdDebug p, ref byte protocol, ref byte moduleType)
        {
            string rec = String.Empty;
            short ret = SendDCONCmd(io, p, "$" + Address(io) + "P", ref rec);
            if (ret != 0)
            {
                return ret;
            }
            try
            {
                moduleType = Convert.ToByte(rec.Substring(3, 1), 16);
                protocol = Convert.ToByte(rec.Substring(4, 1), 16);
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "GetModuleProtocol reply " + rec);
                return (short)EError.DataFormat;
            }
            return ret;
        }

        //====================================================================
        //  Name: SetModuleProtocol()
        //  Function: DCON $AAPn -> !AA
        //====================================================================
        public static short SetModuleProtocol(CIO io, ref CmdDebug p, byte protocol)
        {
            string rec = String.Empty;
            return SendDCONCmd(io, p, "$" + Address(io) + "P" + protocol.ToString(), ref rec);
        }

        //====================================================================
        //  Name: GetCommunicationPara()
        //  Function: Modbus 0x46/0x05 -> baud code, parity, stop bits,
        //            protocol, supported protocols
        //  Return: Option for a DCON module
        //====================================================================
        public static short GetCommunicationPara(CIO io, ref CmdDebug p, ref byte parity, ref byte stopBit, ref byte protocol, ref byte moduleType)
        {
            if (io.useProtocol == (short)EProtocol.DCON)
            {
                return (short)EError.Option;
            }
            byte[] data = null;
            short ret = SendModbusCmd(io, p, MODBUS_COMMUNICATION, ref data);
            if (ret != 0)
            {
                return ret;
            }
            if (data.Length < 5)
            {
                return (short)EError.ModbusCmd;
            }
            parity = data[1];
            stopBit = data[2];
            protocol = data[3];
            moduleType = data[4];
            return ret;
        }
    }
}
