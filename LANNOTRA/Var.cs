/*
 * Holds lookup tables and fixed message texts shared across the library. The static constructor
 * calls Init, so the tables are filled the first time any member of Var is used, and Init can be
 * called again to rebuild them. ErrorCodeStr is indexed by EError codes and BaudRateSelection by
 * baud-rate codes.
 */
using System;

namespace LANNOTRA
{
    //====================================================================
    //  Name: Var
    //  Function: tables and texts shared by the library and the plug-ins
    //====================================================================
    public static class Var
    {
        public enum Status : short
        {
            configfail = 1
        }

        // config-event grades, as in ConfigGrade
        public enum enumEvent : int
        {
            Mistake = 3
        }

        public static string[] ErrorCodeStr;
        // rate of each baud-rate code (EBaudrate)
        public static int[] BaudRateSelection;
        public static string[] checksumStr;

        public static string communicationConfigInfo = "The module does not answer with this name or setting; the logger stops.";
        public static string communicationConfigError = "The module's configuration is wrong; it can not work properly.";
        public static string possibleInitConfigInfo = "The module may still be in its initial (INIT) configuration.";

        static Var()
        {
            Init();
        }

        //====================================================================
        //  Name: Init()
        //  Function: build the code tables
        //====================================================================
        public static void Init()
        {
            // Every slot first gets the text "Error n", so a code without a name of its own still
            // has a text; the named codes then overwrite theirs. Each EError value used here must
            // be below 20.
            ErrorCodeStr = new string[20];
            for (int i = 0; i < ErrorCodeStr.Length; i++)
            {
                ErrorCodeStr[i] = "Error " + i.ToString();
            }
            ErrorCodeStr[(int)EError.NoError] = "No Error";
            ErrorCodeStr[(int)EError.Option] = "Option Error";
            ErrorCodeStr[(int)EError.DataFormat] = "Data Format Error";
            ErrorCodeStr[(int)EError.Timeout] = "Timeout";
            ErrorCodeStr[(int)EError.ComCheckSum] = "Checksum Error";
            ErrorCodeStr[(int)EError.ModbusCmd] = "Modbus Command Error";
            ErrorCodeStr[(int)EError.ModbusCRC] = "Modbus CRC/LRC Error";

            // Indexed by baud-rate code: codes 0 to 2 give 0, code 3 gives 1200, and code 10 gives
            // 115200. The rates are not ascending past that point: code 11 gives 76800 and code 12
            // gives 230400.
            BaudRateSelection = new int[] { 0, 0, 0, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 76800, 230400, 921600 };
            // Index 0 is disabled and index 1 is enabled.
            checksumStr = new string[] { "Disable", "Enable" };
        }
    }
}
