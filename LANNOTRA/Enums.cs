namespace LANNOTRA
{
    //====================================================================
    //  Codes used by IOAPI, Protocol and the plug-ins.
    //  Error codes: 0 ok, -3 connection; the positive codes index
    //  Var.ErrorCodeStr.
    //====================================================================
    public enum EError : short
    {
        Connection = -3,
        NoError = 0,
        Option = 1,
        DataFormat = 12,
        Timeout = 15,
        ComCheckSum = 17,
        ModbusCmd = 18,
        ModbusCRC = 19
    }

    public enum EProtocol : short
    {
        DCON = 0,
        ModbusRTU = 1,
        ModbusASCII = 3
    }

    public enum EParity : byte
    {
        None = 0,
        Odd = 1,
        Even = 2
    }

    public enum EStopBit : byte
    {
        One = 1,
        Two = 2
    }

    // Baud-rate codes, the indexes of Var.BaudRateSelection
    public enum EBaudrate : int
    {
        B1200 = 3,
        B2400 = 4,
        B4800 = 5,
        B9600 = 6,
        B19200 = 7,
        B38400 = 8,
        B57600 = 9,
        B115200 = 10,
        B76800 = 11,
        B230400 = 12,
        B921600 = 13
    }

    public enum ECheckSum : short
    {
        Disable = 0,
        Enable = 1
    }

    public enum ECmdType : short
    {
        Normal = 0,
        Polling = 1,
        Unknown = 2
    }

    // Per-command grades of EventCenter.ConfigEvent, kept apart from the
    // config grades 0..5 that a logger acts on
    public enum EPostEvent : int
    {
        CmdBase = 10,
        NormalCmd = 11,
        NormalFailed = 12,
        PollingCmd = 13,
        PollingRetry = 14
    }
}
