namespace LANNOTRA
{
    /// <summary>
    /// A value type, so copies made when reading it from a collection are separate; edits must be
    /// written back.
    /// </summary>
    public struct LogPattern
    {
        /// <summary>
        /// 連線
        /// </summary>
        public CIO io;
        /// <summary>
        /// 上次執行的Ticks
        /// </summary>
        public long preTicks;
        /// <summary>
        /// 發送命令(毫秒),為0時發送一次,擁豁停止發送命令
        /// </summary>
        public long timespan;
        /// <summary>
        /// 0:Save to Seperate,1: Save to the same file
        /// </summary>
        public short saveMode;
        /// <summary>
        /// 間格(小時)
        /// </summary>
        public short saveInterval;
        /// <summary>
        /// 檔名="yyyy-mm-dd-hh-mi-ss"
        /// </summary>
        public bool ifDefaultName;
        /// <summary>
        /// 檔名
        /// </summary>
        public string fileName;
        /// <summary>
        /// 比較字串
        /// </summary>
        public string comparedStr;
        /// <summary>
        /// 比對模式:0：直接返回,1：格式轉換後比較
        /// </summary>
        public bool compareMode;
        /// <summary>
        /// 發送命令
        /// </summary>
        public CmdDebug cmdPtn;
        /// <summary>
        /// The log this command writes to, when it has a file of its own.
        /// </summary>
        public Log useLog;
        /// <summary>
        /// 傳送次數
        /// </summary>
        public uint sendLoopCnt;
        /// <summary>
        /// 錯誤類型
        /// </summary>
        public short errType;
        /// <summary>
        /// 傳送沒回應
        /// </summary>
        public uint timeoutCnt;
        /// <summary>
        /// 傳送有回應，但並沒有紀錄到的次數
        /// </summary>
        public uint errorCnt;
        /// <summary>
        /// 檔案名稱標記
        /// </summary>
        public string fileStamp;
    }
}
