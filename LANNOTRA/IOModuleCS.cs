using System.IO.Ports;
using System;
using System.Runtime.InteropServices;


using System.Net.Sockets;


namespace LANNOTRA
{    
		public class CmdPattern
	    {
		    //CmdList
			public string cmdName			;  //Command name        
			public string cmd               ;  //cmd
			public string rec               ;  //rec
			public Int16 responseTime       ;  //respon time

         /// <summary>
         /// Command text and reply start empty rather than null so they can be appended to or
         /// compared at once; responseTime stays 0 until set.
         /// </summary>
         public CmdPattern(string name)
            {
                cmdName  = name;
                cmd      = String.Empty;
                rec      = String.Empty;                              
            }
		}
		
		public class CmdDebug
		{
			//Cmd Debug List
			public string cmdName      ;	//Command Name        
			public string cmd          ;	//cmd
			public string rec          ;	//rec
			public Int16 cmdType      ;	//cmd type
			public Int16 responseTime ;	//respon time
			
			/// <summary>
			/// cmdType starts at 0 and responseTime is left at its default of 0.
			/// </summary>
			public CmdDebug(string name)
			{
				cmdName = name;
				cmd = String.Empty;
				rec = String.Empty;
				cmdType = 0;			
			}
		   }
		
		/// <summary>
		/// A typed list of command templates; the indexer casts, so only CmdPattern items may be
		/// stored.
		/// </summary>
		public class ConfigStruct : System.Collections.CollectionBase
		{
			public CmdPattern this[int index]
			{
				get
				{
					return ((CmdPattern) base.List[index]);
				}
				set
				{
					base.List[index] = value;
				}
			}
			public int Add(CmdPattern pI)
			{
				base.List.Add(pI);
                // Returns the new count, not the position of the added item, so the new item sits
                // at the returned value minus one.
                return base.List.Count;
			}

			public int RemoveAt(int index)
			{
				// Any index past the end returns -1 before touching the list, so callers can tell
				// a miss from a removal. A negative index is not caught here and reaches the inner
				// RemoveAt.
				if (index > base.Count -1)
				{
                    return -1;
				}
				{
					base.List.RemoveAt(index);
				}
	            return base.List.Count;
			}
		}
	
	/// <summary>
	/// One polling or writing service on a module. Times are kept as ticks so sendTime, recTime and
	/// interval can be compared directly.
	/// </summary>
	public class ServiceCmd
	{
	  // sendTime, recTime, interval, 很重要
	  //*儘量降低ProcessUIEvent時間，減少 setupdevent() or getIoStatusWithServiceIndex() 次數
	  // serviceIndex 可設null, 一般為可知道位置使用
	  // searchIndexF > 0 時啟用尋找模式，搜尋後回填今後可直接使用
        
		public short searchIndex; //啟用查詢模式, if search-index = zero is normal as below           
		public long sendTime; //最近送出指令的時間(TICK單位1,uSecond)
		public long recTime; //最近指令回傳的時間 
		public long interval;  //初次為指令1與2的間隔時間(uSecond)
		public short slotIndex; // null
		public short netAddress; // 0
		public short useProtocol; // null, base on cio.useProtocol
		public short serviceIndex; //  , index5, null
		public short serviceType; // BTYE

		public string writeCmd; //write command
		public string writeRec; //write response
		public Int16 writeRegType; // BYTE : from WriteByte / Int16 : WriteInt16
		public Int16 writeRegOffset;
		public Int16 writeRegCount; //register count
		public Int16 writeRegDataSize;  // BYTE : 8/ Int16 : 16
		public Int16 writeTypeCode;
		public byte writeStatus;

		public string readCmd; //read command
		public string readRec; //read response
		public short readRegType; //0:byte, 1:int16

		public Int16 readRegOffset;
		public Int16 readRegDataSize;
		public Int16 readRegCount; // count
		public Int16 readTypeCode; // not use
		public byte readStatus;
		public uint updateInterval;
		public Int16 recLen; // as analog type    7 num with Int16, 14 num with BYTE
		public Int16 cmdPort; // may not use,  null
		public Int16 timeOut;
		public Int16 useCheckSum;
		public Int16 retryCount; // base on protocol                
		public bool serviceLock; //=Ture Lock Site No Service
		public bool ifForceCmd;
		//*** Read command only
		public uint lastUpdateTime;
	}

		/// <summary>
		/// A typed list of service commands with the same Add and RemoveAt rules as ConfigStruct.
		/// </summary>
		public class CmdStruct : System.Collections.CollectionBase
		{
			public ServiceCmd this[int index]
			{
				get
				{
					return ((ServiceCmd) base.List[index]);
				}
				set
				{
					base.List[index] = value;
				}
			}

			public int Add(ServiceCmd pI)
			{
				base.List.Add(pI);
                return base.List.Count;
			}

			public int RemoveAt(int index)
			{
				if (index > base.Count -1)
				{
					return -1;
				}

				{
					base.List.RemoveAt(index);
				}
     			return base.List.Count;
			}

        }
		
	/// <summary>
	/// Describes one module type, its channel counts and the class that drives it, plus its config
	/// lines and service commands. The two lists are created here so they are never null.
	/// </summary>
	public class IOStruct : System.Collections.CollectionBase
	{
	// host
	public string ID; // for host , it is config name
	public string Firmware;
	public Int16 moduleType; // nomal, D as modue comtrol
	public Int16 supportedProtocol; //bit mask:bit0..= N  bit1..= d bit2.. =v bit3..=C bit 4..=D
	public Int16 serviceCnt; // servic count
	public Int16 diCh;
	public Int16 doCh;
	public Int16 aiCh;
	public Int16 aoCh;
	public Int16 cfCh;
	public Int16 pwmCh;
	public Int16 specialVer;
	// host read command list
	public string ioDescr; //module descript
	// list link
	public string moduleDLL;
	public string moduleNameSpace;
	public string moduleClass;
    public ConfigStruct configList = new ConfigStruct ();  // string list for config file
    public CmdStruct cmdList = new CmdStruct();		
}

/// <summary>
/// A per-link list of CIO modules that also holds the settings of that link; only items cast to CIO
/// are read back by the indexer.
/// </summary>
public class ClientInterface : System.Collections.CollectionBase
	// ClientClass
	// dipsatch function for each interface type
	// send, receive, action - port open / close ,initial, termistation
	{               
		public Int16 interfaceType;
		public Int16 portIndex;
        public TcpClient _TCPPort;
		public string IP;
        public SerialPort _IOPort;
		public Int16  useProtocol;
		public Int16 useTimeout;
		public Int16 useChecksum ;

		//constractor
		public ClientInterface(Int16 intface, Int16 index, TcpClient tcp, SerialPort serial)
		{
			interfaceType = intface;
			portIndex = index;
            // Only one link is kept: an interface value below 1 stores the serial port and leaves
            // the TCP client null, any other value stores the TCP client and leaves the serial
            // port null.
            if (intface < 1)
            {
                _IOPort = serial;
            }
            else {
                _TCPPort = tcp;
            }
			
		}
		
			/// <summary>
			/// The cast throws if an item of another type was put in through the base list.
			/// </summary>
			public CIO this[int index]
			{
				get
				{
					return ((CIO) base.List[index]);
				}
				set
				{
					base.List[index] = value;
				}
			}

			public int Add(CIO pI)
			{
				base.List.Add(pI);
                return base.List.Count;
			}

			public int RemoveAt(int index)
			{
				if (index > base.Count -1)
				{
					return -1;
				}
				{
					base.List.RemoveAt(index);
				}
			    return base.List.Count;
			}

        }	
		

		
	/// <summary>
	/// Settings of one module on a link; the module field is created here so it is never null.
	/// </summary>
	public class CIO
	{
	// Ausser init. migtht nothing need set
			  
		public Int16 useInterface; // V:Virtual or VDriver
		public Int16 netAddress; // 0
		public Int16 slotLocate; 
		public Int16 useProtocol; 
		public Int16 supportedProtocol; 
		public Int16 usePort; 
		public int useBaudrate; 
		public Int16 useDataBit;
		public Int16 useParity; 
		public Int16 useStopBit; 
		public Int16 useChecksum; 
		public Int16 useSocket; 
		public Int16 servicePort; 
        public string ipAddress;
        public Int16 useTimeout; //ESB.TIMEOUTMS*2;
		public Int16 delayTime; // 30L; =0 unti receve response
		public Int16 retry; //ESB.COMM_RETRY
		public Int16 ifDebug; // 0
		public Int16 cmdIndex;
		public Int16 ifOffline; // 0
		public Int16 TT; // make util format wait for cmd fmt 
		public Int16 FF;

		public IOStruct module = new IOStruct(); // config setup   
	                				
	}

	


	// flag expect some error happened
    public enum ErrorGrade:int
	{

			NoError =0,
			Warnning = 1,
			Critical = 2
	}	
		
	public enum ModuleType :int
	{
		i8K = 1,
		normalIO = -1
	}

	// 通訊介面的型態
    public enum EInterface : short
	{
		COM = 0,
		TCPIP = 1
	}
	
    public enum ErrorCode:int
	{
		//from esbdotnet
		NoError = 0,
					
			FunctionError = 1,
			PortError = 2,
			BaudRateError = 3,
			DataError = 4,
			StopError = 5,
			ParityError = 6,
			CheckSumError = 7,
			ComPortNotOpen = 8,
			SendThreadCreateError = 9,

			SendCmdError = 10,
			ReadComStatusError = 11,
			ResultStrCheckError = 12,
			CmdError = 13,			
			/// <summary>
			/// The codes are not contiguous: 14 and 16 are not defined.
			/// </summary>
			TimeOut = 15,
			ModuleIdError = 17,
			AdChannelError = 18,
			UnderInputRange = 19,

			ExceedInputRange = 20,
			InvalidateCounterNo = 21,
			InvalidateCounterValue = 22, 
			InvalidateGateMode = 23, 
			InvalidateChannelNo = 24 
	}
		

	public enum ConfigGrade :int
	{
	    // for call back , check device configure
		pollingOK = -1,
		normalConfigOK = 0,
		normalConfigError = 1,
		communicationConfigOK = 2,
        communicationConfigError = 3,
		pollingError = 4,
		possibleInitConfig = 5
}
}
