/*
 * Builds DCON ASCII commands for the vibrating-wire card and sends them through
 * Protocol.SendDCONCmd, which fills the reply into rec. Each command begins with the card's
 * netAddress as two hex digits. The setters ignore the reply text and return only the send code.
 * The getters pass the reply to GetSetting, which parses a decimal short, or to ReadChannel, which
 * parses a float. Both parsers read the reply only when the send returned 0, and report a reply
 * that does not parse through EventCenter, returning the DataFormat code.
 */
using System;
using System.Globalization;

namespace LANNOTRA
{
    //====================================================================
    //  Name: VWProtocol
    //  Function: DCON commands of the vibrating-wire card 87089
    //      $AAG0tt set trigger time    $AAG0 -> !AAtt
    //      $AAVSn  set frequency index $AAVS -> !AAn
    //      #AAXbc  read board b channel c, X: F frequency, T thermistor,
    //              R RTD, O resistance -> >(value)
    //  Return: 0 or the IOAPI error code
    //====================================================================
    public static class VWProtocol
    {
        public static short SetVW_TriggerTime(CIO io, ref CmdDebug p, short triggerTime)
        {
            string rec = String.Empty;
            // "D2" pads to at least two digits, so trigger time 5 at address 0x24 sends "$24G005".
            return Protocol.SendDCONCmd(io, p, "$" + Utility.Hex(io.netAddress, 2) + "G0" + triggerTime.ToString("D2"), ref rec);
        }

        public static short GetVW_TriggerTime(CIO io, ref CmdDebug p, ref short triggerTime)
        {
            return GetSetting(io, p, "G0", ref triggerTime);
        }

        public static short SetVW_FreqIndex(CIO io, ref CmdDebug p, short freqIndex)
        {
            string rec = String.Empty;
            // The index is sent unpadded, so 2 at address 0x24 sends "$24VS2".
            return Protocol.SendDCONCmd(io, p, "$" + Utility.Hex(io.netAddress, 2) + "VS" + freqIndex.ToString(), ref rec);
        }

        public static short GetVW_FreqIndex(CIO io, ref CmdDebug p, ref short freqIndex)
        {
            return GetSetting(io, p, "VS", ref freqIndex);
        }

        /// <summary>
        /// ReadChannel sends board and channel each as a single hex digit.
        /// </summary>
        public static short GetVW_Board_Ch_Freq(CIO io, ref CmdDebug p, short bIndex, short cIndex, ref float freq)
        {
            return ReadChannel(io, p, 'F', bIndex, cIndex, ref freq);
        }

        public static short GetVW_Board_Ch_Thermistor(CIO io, ref CmdDebug p, short bIndex, short cIndex, ref float therm)
        {
            return ReadChannel(io, p, 'T', bIndex, cIndex, ref therm);
        }

        public static short GetVW_Board_Ch_RTD(CIO io, ref CmdDebug p, short bIndex, short cIndex, ref float rtd)
        {
            return ReadChannel(io, p, 'R', bIndex, cIndex, ref rtd);
        }

        public static short GetVW_Board_Ch_Registor(CIO io, ref CmdDebug p, short bIndex, short cIndex, ref float ohm)
        {
            return ReadChannel(io, p, 'O', bIndex, cIndex, ref ohm);
        }

        // $AA(setting) -> !AA(decimal value)
        private static short GetSetting(CIO io, CmdDebug p, string setting, ref short value)
        {
            string rec = String.Empty;
            short ret = Protocol.SendDCONCmd(io, p, "$" + Utility.Hex(io.netAddress, 2) + setting, ref rec);
            if (ret == 0)
            {
                try
                {
                    // Substring(3) skips "!" and the two address characters, so the reply "!2405"
                    // gives 5; a shorter reply or non-digits throw and land in the catch.
                    value = Convert.ToInt16(rec.Substring(3));
                }
                catch (Exception ex)
                {
                    EventCenter.Raise(ex.Message, p.cmdName + " reply " + rec);
                    // The send succeeded but the text is unusable, so the caller gets DataFormat
                    // instead of 0 and value keeps its old content.
                    return (short)EError.DataFormat;
                }
            }
            return ret;
        }

        // #AA(kind)(board)(channel) -> >(value)
        private static short ReadChannel(CIO io, CmdDebug p, char kind, short bIndex, short cIndex, ref float value)
        {
            string rec = String.Empty;
            // Address 0x24, kind 'F', board 0, channel 3 gives "#24F03".
            string cmd = "#" + Utility.Hex(io.netAddress, 2) + kind + Utility.Hex(bIndex, 1) + Utility.Hex(cIndex, 1);
            short ret = Protocol.SendDCONCmd(io, p, cmd, ref rec);
            if (ret == 0)
            {
                try
                {
                    // Substring(1) drops the leading ">"; InvariantCulture makes a dot the decimal
                    // separator whatever the machine's culture.
                    value = float.Parse(rec.Substring(1), CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    EventCenter.Raise(ex.Message, p.cmdName + " reply " + rec);
                    return (short)EError.DataFormat;
                }
            }
            // A nonzero send code is passed through unchanged and value is left untouched.
            return ret;
        }
    }
}
