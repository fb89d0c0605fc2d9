/*
 * Keeps a shared list of serial and TCP connections and runs request and reply exchanges with
 * devices over them, using DCON-style ASCII command lines and Modbus RTU or Modbus ASCII frames.
 * The open, create, change and close routines add, reconfigure or drop ClientInterface entries in
 * InterfaceContainer, each keyed by interface type and port number. GetClient finds an entry for
 * the command routines. doDCONCmd and doModbusCmd build a frame with its checksum, CRC or LRC,
 * write it, wait io.delayTime and call ReadResp, which polls until a complete reply arrives or
 * io.useTimeout passes; they then check the reply and repeat up to io.retry times. Results come
 * back as EError codes, and progress and failures are posted through EventCenter. A port must
 * first be registered by uart_Open, uart_Create or tcp_Open, or no command on it can find a
 * client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;

using System.Net.Sockets;
using System.IO.Ports;
using System.IO;

using System.Reflection;

namespace LANNOTRA
{
    /// <summary>
    /// All members are static, so every caller in the process shares one InterfaceContainer and one
    /// set of ports. A connection is identified by the pair of interface type and port number,
    /// never by an object handle.
    /// </summary>
    public static class IOAPI
    {
        #region Native Uart Library
        /// <summary>
        /// File name given to DllImport for the three native imports below; the runtime loads it
        /// from the DLL search path the first time one of them is called.
        /// </summary>
        private const string lib = "Uart.dll";

        /// <summary>
        /// Native configuration call that takes the port number, baud rate, and data, parity and
        /// stop settings as bytes, and returns an int status from the native side.
        /// </summary>
        [DllImport(lib, EntryPoint = "Change_Config")]
        private static extern int Change_Config(int port, int Baudrate, byte CData, byte cParity, byte cStop);

        /// <summary>
        /// Native close by port number; by default the bool return is marshalled from a 4-byte
        /// Win32 BOOL.
        /// </summary>
        [DllImport(lib, EntryPoint = "Close_Com")]
        private static extern bool Close_Com(int port);

        /// <summary>
        /// Native open that takes the same port and line settings as Change_Config, with its bool
        /// result marshalled as a Win32 BOOL.
        /// </summary>
        [DllImport(lib, EntryPoint = "Open_Com")]
        private static extern bool Open_Com(int port, int Baudrate, byte CData, byte cParity, byte cStop);
        #endregion // Native Uart Library

        #region Get Library Version
        //====================================================================
        //  Name: GetVersion()
        //  Function: Get Library Version
        //  Input: None
        //  Output: None
        //  Return: Version
        //====================================================================
        public static string GetVersion()
        {
            // Reads the version stamped on the assembly that holds IOAPI, not on the calling
            // application, and formats it as four dot-separated numbers
            // (major.minor.build.revision).
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            AssemblyName myAssemblyName = myAssembly.GetName();
            return myAssemblyName.Version.ToString();
        }

        #endregion // Get Library Version

        #region COM Connection

        #region Add COM
        //====================================================================

        //   Name: uart_Open()
        //   Function: Initial Comport
        //   Input: 
        //      port: comport number
        //      baudrate:  Specifies the speed at which data is transmitted over 
        //      an asynchronous serial line.
        //      databit:   Specifies the number of data bits to be transmitted
        //      and received.
        //      NOTE: ADAM-4150, ADAM-4153 and ADAM-4552 don’t support 5-bits
        //     parity: Specifies the parity bit scheme to be used.
        //     stopbit: Specifies the number of stop bits to be transmitted
        //   Output: None
        //   Return: 0        no comport error
        //            -3      comport error
        //====================================================================
        public static short uart_Open(short port,
                                    int baudrate,
                                    byte databit,
                                    byte parity,
                                    byte stopbit
                                    )
        {
            // Only IOException is turned into EError.Connection here; any other exception type,
            // such as one raised by a SerialPort setter or by Open, reaches the caller.
            try
            {
                // Set as soon as an existing COM entry for this port is found; it decides whether
                // a new SerialPort is created further down.
                bool ifExist = false;
                int i;
                ClientInterface tmp;
                #region Setting Config
                // Every matching entry is reconfigured, not just the first. Usually there is at
                // most one COM entry per port, because uart_Create refuses duplicates and both
                // uart_Open overloads add an entry only when none exists.
                for (i = 0; i < InterfaceContainer.Count; i++)
                {
                    tmp = InterfaceContainer[i];
                    if (tmp != null)
                    {
                        // An entry matches only when it is a serial interface and its stored port
                        // number equals the one requested. TCP entries, keyed by server port,
                        // never match because of the type test.
                        if ((tmp.interfaceType == (int)EInterface.COM) && (tmp.portIndex == port))
                        {
                            ifExist = true;
                            // Settings go onto the existing SerialPort whether it is open or not,
                            // so an open port is reconfigured in place without being closed first.
                            tmp._IOPort.BaudRate = baudrate;
                            tmp._IOPort.DataBits = databit;
                            // Stop bits are mapped through EStopBit: One and Two map to the
                            // framework values and any other byte falls back to StopBits.One, so
                            // an unrecognized value never reaches the setter.
                            if (stopbit == (byte)EStopBit.One)
                            {
                                tmp._IOPort.StopBits = StopBits.One;
                            }
                            else if (stopbit == (byte)EStopBit.Two)
                            {
                                tmp._IOPort.StopBits = StopBits.Two;
                            }
                            else
                            {
                                tmp._IOPort.StopBits = StopBits.One;
                            }
                            // Parity is mapped the same way through EParity. None, Odd and Even
                            // are supported, and every other byte is treated as Parity.None.
                            if (parity == (byte)EParity.None)
                            {
                                tmp._IOPort.Parity = Parity.None;
                            }
                            else if (parity == (byte)EParity.Odd)
                            {
                                tmp._IOPort.Parity = Parity.Odd;
                            }
                            else if (parity == (byte)EParity.Even)
                            {
                                tmp._IOPort.Parity = Parity.Even;
                            }
                            else
                            {
                                tmp._IOPort.Parity = Parity.None;
                            }
                            // A closed port is opened with the new settings. An IOException from
                            // Open is reported through EventCenter and returns EError.Connection
                            // at once, and the new settings stay on the entry.
                            if (!tmp._IOPort.IsOpen)
                            {
                                try
                                {
                                    tmp._IOPort.Open();
                                }
                                catch (IOException e)
                                {
                                    EventCenter.Raise("Open COM Port " + port.ToString() + " Error", e.Message);
                                    return (short)EError.Connection;
                                }
                            }
                            // Both buffers are emptied on every successful pass, so bytes received
                            // or queued before reconfiguration cannot be read as part of the next
                            // reply.
                            tmp._IOPort.DiscardInBuffer();
                            tmp._IOPort.DiscardOutBuffer();
                        }
                    }
                }
                #endregion
                #region Default Configuration
                // No entry was found, so a fresh SerialPort is built and opened. It is added to
                // the container only after Open succeeds, so a failed open leaves the container as
                // it was.
                if (ifExist == false)
                {
                    SerialPort NewComPort;
                    ClientInterface client;
                    NewComPort = new SerialPort();
                    // The port number becomes the device name; for example, port 3 gives "COM3".
                    NewComPort.PortName = "COM" + port.ToString();
                    if (NewComPort.IsOpen)
                    {
                        NewComPort.Close();
                    }
                    // Baud rate and data bits are passed through unchanged. SerialPort accepts 5
                    // through 8 data bits and throws a non-IO exception for other values, which
                    // the outer handler does not catch.
                    NewComPort.BaudRate = baudrate;
                    NewComPort.DataBits = databit;
                    // Unlike the existing-entry path, the bytes are cast straight to the framework
                    // enums. Here the caller's values must already use the framework numbering
                    // (StopBits: 1 = One, 2 = Two; Parity: 0 = None, 1 = Odd, 2 = Even).
                    NewComPort.StopBits = (StopBits)stopbit;
                    NewComPort.Parity = (Parity)parity;
                    try
                    {
                        NewComPort.Open();
                    }
                    catch (IOException e)
                    {
                        EventCenter.Raise("Open COM Port " + NewComPort.PortName + " Error", e.Message);
                        return (short)EError.Connection;
                    }
                    // Clears anything the driver buffered between Open and now, so the first
                    // command sees only its own reply.
                    NewComPort.DiscardInBuffer();
                    NewComPort.DiscardOutBuffer();
                    // The TcpClient slot is null for a serial entry; GetClient later finds this
                    // entry by (EInterface.COM, port).
                    client = new ClientInterface((short)EInterface.COM, port, null, NewComPort);
                    InterfaceContainer.Add(client);
                }
                #endregion
            }
            catch (System.IO.IOException e)
            {
                
                // The message reports the full requested configuration, with parity and stop bits
                // shown as their raw byte values.
                EventCenter.Raise("Exception to open Comport " + port.ToString() + "(" + baudrate.ToString() + "," + databit.ToString() + "," + parity.ToString() + "," + stopbit.ToString() + ") Error\n  " + e.Message, "Open Comport Failed ");
                return (short)EError.Connection;
            }
            return (short)EError.NoError;
        }

        //==============================================================
        public static short uart_Open(short port)
        {
            // Reopen variant: an existing entry keeps the settings it already has, and a new entry
            // gets the fixed defaults set below.
            try
            {
                bool ifExist = false;
                for (int i = 0; i < IOAPI.InterfaceContainer.Count; i++)
                {
                    ClientInterface _client = InterfaceContainer[i];
                    // The first matching COM entry is opened if it is closed, and the search stops
                    // there. A port that is already open is left untouched and still counts as
                    // success.
                    if ((_client.interfaceType == (int)EInterface.COM) && (_client.portIndex == port))
                    {
                        if (!_client._IOPort.IsOpen)
                        {
                            _client._IOPort.Open();
                        }
                        ifExist = true;
                        break;
                    }
                }
                if (ifExist == false)
                {
                    SerialPort NewComPort;
                    NewComPort = new SerialPort();
                    NewComPort.PortName = "COM" + port.ToString();
                    if (NewComPort.IsOpen)
                    {
                        NewComPort.Close();
                    }
                    // Defaults for a port not yet registered: 115200 baud, 8 data bits, one stop
                    // bit, no parity.
                    NewComPort.BaudRate = 115200;
                    NewComPort.DataBits = 8;
                    NewComPort.StopBits = StopBits.One;
                    NewComPort.Parity = Parity.None;
                    try
                    {
                        // Open, buffer clearing and registration share one try block, so the entry
                        // is added only after Open has succeeded.
                        NewComPort.Open();
                        NewComPort.DiscardInBuffer();
                        NewComPort.DiscardOutBuffer();
                        ClientInterface client = new ClientInterface((short)EInterface.COM, port, null, NewComPort);
                        InterfaceContainer.Add(client);
                    }
                    catch (System.IO.IOException e)
                    {
                        EventCenter.Raise("Exception to open Comport " + port.ToString() + "  " + e.Message, "Open Comport Failed ");
                        return (short)EError.Connection;
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                // This outer handler catches an IOException raised while reopening an existing
                // entry inside the search loop.
                EventCenter.Raise("Exception to get client interface" + e.Message, "Get Client Interface failed");
                return (short)EError.Connection;
            }
            return (short)EError.NoError;
        }

        //================================================================
        //  name: uart_Create()
        //  function: Initial Comport
        //  input: 
        //      port: comport number
        //      baudrate:  Specifies the speed at which data is transmitted over 
        //      an asynchronous serial line.
        //      databit:   Specifies the number of data bits to be transmitted
        //      and received.
        //      NOTE: ADAM-4150, ADAM-4153 and ADAM-4552 don’t support 5-bits
        //     parity: Specifies the parity bit scheme to be used.
        //     stopbit: Specifies the number of stop bits to be transmitted
        //  output: None
        //  return: true        Success
        //          false       Failed
        //======================================================================
        public static bool uart_Create(short port,
                            int baudrate,
                            byte databit,
                            byte parity,
                            byte stopbit)
        {
            // Registers a port without opening it. The entry is opened later by uart_Open(port),
            // which finds it and opens it with the settings stored here, or by the five-argument
            // uart_Open, which applies its own settings first.
            bool ifExist = false;
            for (int i = 0; i < InterfaceContainer.Count; i++)
            {
                ClientInterface _client = InterfaceContainer[i];
                // Any existing COM entry for this port makes the call return false and leaves that
                // entry untouched, so this method never replaces settings.
                if ((_client.interfaceType == (int)EInterface.COM) && (_client.portIndex == port))
                    return false;
            } 
            if (ifExist == false)
            {
                #region Setting Config
                SerialPort NewComPort;
                NewComPort = new SerialPort();
                NewComPort.PortName = "COM" + port.ToString();
                NewComPort.BaudRate = baudrate;
                NewComPort.DataBits = databit;
                // Same direct casts as the new-port path of uart_Open, so stopbit and parity must
                // use the framework's StopBits and Parity numbering.
                NewComPort.StopBits = (StopBits)stopbit;
                NewComPort.Parity = (Parity)parity;

                ClientInterface client;
                client = new ClientInterface((short)EInterface.COM, port, null, NewComPort);
                InterfaceContainer.Add(client);
                #endregion
            }
            // Returns true once the entry is in the container. No I/O happens here, so a missing
            // or busy device is only found when the port is opened.
            return true;
        }

        #endregion // Add COM

        #region Change Setting
        //  name: uart_ChangeBaudrate()
        //  function: Change Comport's Baudrate and Open Comport
        //  input:
        //      port: comport number
        //  output: None
        //  return: 0   comport configuration success     
        //          -3  comport configuration error      
        public static short uart_ChangeBaudrate(short port,
                                        int baudrate)
        {
            ClientInterface client;
            try
            {
                // Looks the port up by (COM, port). Without an earlier uart_Open or uart_Create
                // the lookup returns null and the method returns EError.Connection.
                client = GetClient((short)EInterface.COM, port);
                if (client != null)
                {
                    // Only the SerialPort's rate changes; the port is neither opened nor closed
                    // here. ReadResp picks its Modbus RTU idle gap from io.useBaudrate, not from
                    // this value, so the CIO used for later commands must name the same rate.
                    client._IOPort.BaudRate = baudrate;
                }
                else
                {
                    return (short)EError.Connection;
                }
            }
            catch (System.IO.IOException e)
            {
                EventCenter.Raise("Exception to change Comport " + port.ToString() + "Baud Rate " + baudrate.ToString() + " " + e.Message, "Change baud rate failed");
                return (short)EError.Connection;
            }
            return (short)EError.NoError;
        }

        //  name: uart_ChangeFormat()
        //  function: Change Comport's Baudrate and Open Comport
        //  input:
        //      port: comport number
        //      databit:   Specifies the number of data bits to be transmitted
        //      and received.
        //      NOTE: ADAM-4150, ADAM-4153 and ADAM-4552 don’t support 5-bits
        //     parity: Specifies the parity bit scheme to be used.
        //     stopbit: Specifies the number of stop bits to be transmitted
        //  output: None
        //  return: 0   comport configuration success     
        //          -3  comport configuration error        
        public static short uart_ChangeFormat(short port,
                                byte databit,
                                byte parity,
                                byte stopbit)
        {
            ClientInterface client;
            try
            {
                // Same lookup as uart_ChangeBaudrate; an unregistered port returns
                // EError.Connection and nothing is changed.
                client = GetClient((short)EInterface.COM, port);
                if (client != null)
                {
                    try
                    {
                        // ParityReplace is the byte SerialPort puts in place of a received byte
                        // that fails its parity check; here it is set to the character 'F'.
                        client._IOPort.ParityReplace = (byte)'F';
                    }
                    catch (NotImplementedException)
                    {
                        // not every runtime has ParityReplace; the format is set all the same
                    }
                    // Data bits are passed through unchanged; a value SerialPort rejects raises an
                    // exception that is not an IOException and so is not caught here.
                    client._IOPort.DataBits = databit;

                    // Stop bits and parity use the same mapping as uart_Open: unknown values fall
                    // back to StopBits.One and Parity.None.
                    if (stopbit == (byte)EStopBit.One)
                    {
                        client._IOPort.StopBits = StopBits.One;
                    }
                    else if (stopbit == (byte)EStopBit.Two)
                    {
                        client._IOPort.StopBits = StopBits.Two;
                    }
                    else
                    {
                        client._IOPort.StopBits = StopBits.One;
                    }
                    if (parity == (byte)EParity.None)
                    {
                        client._IOPort.Parity = Parity.None;
                    }
                    else if (parity == (byte)EParity.Odd)
                    {
                        client._IOPort.Parity = Parity.Odd;
                    }
                    else if (parity == (byte)EParity.Even)
                    {
                        client._IOPort.Parity = Parity.Even;
                    }
                    else
                    {
                        client._IOPort.Parity = Parity.None;
                    }
                }
                else
                {
                    return (short)EError.Connection;
                }
            }
            catch (System.IO.IOException e)
            {
                EventCenter.Raise("Change Data Format of COM" + port.ToString() + "(," + databit.ToString() + "," + parity.ToString() + "," + stopbit.ToString() + ") Error " + e.Message, "Change communication dataformat failed");
                return (short)EError.Connection;
            }
            return (short)EError.NoError;
        }

        #endregion // Change Setting

        #region Close COM
        //--------------------------------------------------------------------

        //  name: removeInterface()
        //  function: remove comport operation class's instance from the
        //              container
        //  input:  
        //      interfaceType: Comport interface
        //      portIndex:  Comport number
        //  output: None
        //  return: false:  The comport not in container
        //          true    Close successfully   
        //-------------------------------------------------------------------
        public static bool removeInterface(int interfaceType, int portIndex)
        {
            ClientInterface client;
            bool ifExist = false;
            if (InterfaceContainer.Count > 0)
            {
                for (int i = 0; i < InterfaceContainer.Count; i++)
                {
                    client = InterfaceContainer[i];
                    // Matching uses the int pair as given, so callers pass the numeric EInterface
                    // value and the port number, for example (int)EInterface.COM and 3 for COM3.
                    if (client.interfaceType == interfaceType && client.portIndex == portIndex)
                    {
                        ifExist = true;
                        // The entry's key is set to -1 before removal, so code still holding this
                        // ClientInterface can no longer match it to a real port.
                        client.interfaceType = -1;
                        client.portIndex = -1;
                        // Only serial entries are closed. For a TCP entry the TcpClient is left as
                        // it is and only the list reference is dropped.
                        if (interfaceType == (int)EInterface.COM)
                        {
                            client._IOPort.Close();
                        }
                        InterfaceContainer.RemoveAt(i);
                    }
                }
            }
            // True when at least one entry matched and was removed; false when none did, including
            // when the container is empty.
            return ifExist;
        }

        //---------------------------------------------------------------
        //  name: uart_Close()
        //  function: Close Comport
        //  input:
        //      port: comport number
        //  output: None
        //  return: false:  The comport not in container
        //          true    Close successfully   
        //      
        //---------------------------------------------------------------

        public static bool uart_Close(short port)
        {
            // Closes without removing: the entry and its settings stay in InterfaceContainer.
            // GetClient still finds it and uart_Open(port) can reopen it, but command routines see
            // IsOpen as false and send nothing.
            ClientInterface client;
            bool ifClose = false;
            if (InterfaceContainer.Count > 0)
            {
                for (int i = 0; i < InterfaceContainer.Count; i++)
                {
                    client = InterfaceContainer[i];
                    // Only an entry that is open right now counts, so closing a port that is
                    // already closed or not registered returns false.
                    if (client.interfaceType == (int)EInterface.COM && client.portIndex == port && client._IOPort.IsOpen == true)
                    {
                        client._IOPort.Close();
                        ifClose = true;
                    }
                }
            }
            return ifClose;
        }
        #endregion // Close COM

        #endregion // COM Connection

        #region TCP Connection

        #region Create TCP
        //====================================================================
        //   Name: tcp_Open()
        //   Function: connect to a TCP server and add it as a TCPIP client
        //   Input: ipAddress, serverPort
        //   Return: 0        no error
        //            -3      connection error
        //====================================================================
        public static short tcp_Open(string ipAddress, short serverPort)
        {
            try
            {
                // serverPort is a short, so only port numbers up to 32767 can be passed. Connect
                // blocks until the connection succeeds or fails, and a failure arrives as a
                // SocketException that is reported and turned into EError.Connection.
                TcpClient tcp = new TcpClient();
                tcp.Connect(ipAddress, serverPort);
                // The entry is keyed by the server's port number, not by its address. GetClient
                // matches io.usePort against serverPort, so with two servers on the same port
                // number the first one added is returned. The SerialPort slot is null.
                ClientInterface client = new ClientInterface((short)EInterface.TCPIP, serverPort, tcp, null);
                // The address is stored on the entry, but no lookup in this class compares it.
                client.IP = ipAddress;
                // The entry is added only after Connect succeeded, so a failed connection leaves
                // the container unchanged.
                InterfaceContainer.Add(client);
            }
            catch (SocketException e)
            {
                EventCenter.Raise("Connect to " + ipAddress + ":" + serverPort.ToString() + " Error", e.Message);
                return (short)EError.Connection;
            }
            return (short)EError.NoError;
        }
        #endregion

        #endregion TCP Connection

        #region DCON Command

        //----------------------------------------------------------------
        //  name: doDCONCmd()
        //  function: execute DCON command
        //  input:  
        //      io  Client IO setting
        //      p   Command debug for generating log info
        //      readCnt reapeat times
        //      cmd string of cmmand
        //      rec response string of command
        //      wT  response time of response
        //  output: None
        //  return: 0 : command executed successfully
        //          -3: excueted failed
        //----------------------------------------------------------------    
        public static short doDCONCmd(CIO io,
                                      CmdDebug p,
                                      ref short readCnt,
                                      string cmd,
                                      ref string rec,
                                      ref short wT)
        {
            // Holds the latest ReadResp result or EError.ComCheckSum; after the last try it goes
            // into the failure event and becomes the return value.
            short error = 0;
            byte LChksumH = 0x00;
            byte LChksumL = 0x00;
            byte Chksum = 0x00;
            int iIndex;

            byte[] cmdStr;
            // Fixed 128-byte frame. The command, two checksum characters, '\r' and a trailing zero
            // must fit, so cmd may be at most 124 characters with checksum and 126 without.
            byte[] send = new byte[128];
            // Reply buffer handed to ReadResp. Its length limits the reply, and a longer reply
            // ends with EError.DataFormat.
            byte[] recByte = new byte[1024];
            // The client is found from io.useInterface and io.usePort; if none is found, the
            // method returns EError.Connection without sending anything.
            ClientInterface client = GetClient(io);
            // rec is cleared first, so a caller never sees text from an earlier call when this one
            // fails before reading.
            rec = String.Empty;

            // Only a CIO set to EProtocol.DCON is handled; any other protocol returns
            // EError.Option.
            if (io.useProtocol == (int)EProtocol.DCON)
            {
                if (client != null)
                {
                    // A retry count of zero or less is raised to 1 on the shared CIO itself, so at
                    // least one attempt is made and later calls see the corrected value.
                    if (io.retry <= 0)
                    {
                        io.retry = 1;
                    }
                    // The loop counts down this local copy, which drops only when a reply fails.
                    // With io.retry = 3, at most three frames are sent.
                    short retry = io.retry; // the setting stays for the next command

                    #region Commnad String
                    // Each pass builds, sends and reads one frame; success returns from inside the
                    // loop, so falling out of it means every try failed.
                    do
                    {
                        // The ASCII bytes are rebuilt on each try. iIndex starts as the character
                        // count, which equals the byte count for ASCII text.
                        cmdStr = Str2AscArr(cmd);
                        iIndex = cmd.Length;

                        // With checksum on, the frame is the command, the low 8 bits of its byte
                        // sum as two uppercase hex characters, then '\r'. For example, "$01M" sums
                        // 0x24+0x30+0x31+0x4D = 0xD2, so the bytes $01MD2 and a carriage return (7
                        // bytes) are written.
                        if (io.useChecksum == (int)ECheckSum.Enable)
                        {
                            byte tmp;
                            Chksum = 0;
                            for (int i = 0; i < iIndex; i++)
                            {
                                // Chksum is a byte, so the addition wraps at 256 and keeps only
                                // the low 8 bits of the sum.
                                Chksum += cmdStr[i];
                                send[i] = cmdStr[i];
                            }
                            Chksum = (byte)(Chksum & 0xFF);
                            // The sum is split into low and high nibbles. Each nibble becomes
                            // '0'-'9' or 'A'-'F', high nibble first.
                            LChksumL = (byte)(Chksum & 0x0F);
                            Chksum = (byte)(Chksum >> 4);
                            LChksumH = (byte)(Chksum & 0x0F);
                            if (LChksumH >= 10)
                            {
                                tmp = (byte)(LChksumH - 10 + 'A');
                            }
                            else
                            {
                                tmp = (byte)(LChksumH + '0');
                            }
                            send[iIndex + 0] = tmp;

                            if (LChksumL >= 10)
                            {
                                tmp = (byte)(LChksumL - 10 + 'A');
                            }
                            else
                            {
                                tmp = (byte)(LChksumL + '0');
                            }
                            send[(iIndex + 1)] = tmp;
                            send[iIndex + 2] = (byte)'\r';
                            // The zero after '\r' is not sent: iIndex ends at the command length
                            // plus 3, which covers only the two checksum characters and '\r'.
                            send[iIndex + 3] = (byte)'\0';

                            iIndex += 3;
                        }
                        else
                        {
                            // Without checksum the frame is just the command and '\r', so iIndex
                            // becomes the command length plus 1.
                            for (int i = 0; i < iIndex; i++)
                            {
                                send[i] = cmdStr[i];
                            }
                            send[iIndex] = (byte)'\r';
                            send[iIndex + 1] = (byte)'\0';
                            iIndex++;
                        }
                        #endregion // Commnad String
                        #region Send Command
                        // On COM both buffers are emptied before writing, so leftovers from an
                        // earlier exchange are not read as this reply. If the port is closed
                        // nothing is written, and ReadResp ends with a timeout.
                        if (io.useInterface == (int)EInterface.COM)
                        {
                            try
                            {
                                if (client._IOPort.IsOpen)
                                {
                                    client._IOPort.DiscardOutBuffer();
                                    client._IOPort.DiscardInBuffer();
                                    client._IOPort.Write(send, 0, iIndex);
                                }
                            }
                            catch (System.IO.IOException e)
                            {
                                // For the log the frame is copied without its final '\r'; for the
                                // example above that is "$01MD2".
                                byte[] sArr = new byte[iIndex - 1];
                                for (int i = 0; i < iIndex - 1; i++)
                                {
                                    sArr[i] = send[i];
                                }
                                EventCenter.Raise("Send Command[" + AscArr2Str(sArr) + "] to COM" + io.usePort.ToString() + " Error", e.Message);
                                return (short)EError.Connection;
                            }
                        }
                        else if (io.useInterface == (int)EInterface.TCPIP)
                        {
                            // On TCP/IP the same bytes go to the connection's network stream, with
                            // no buffer clearing first.
                            client._TCPPort.GetStream().Write(send, 0, iIndex);
                        }
                        #endregion // Send COmmand
                        #region Read Response
                        // Start READ Response
                        System.Threading.Thread.Sleep(io.delayTime);
                        // After the io.delayTime pause, ReadResp fills recByte, sets readCnt to
                        // the number of characters before '\r', and sets wT to the elapsed
                        // milliseconds.
                        try
                        {
                            error = ReadResp(client, io, ref readCnt, recByte, ref wT);
                            // A non-zero result (timeout, malformed reply or a reply starting with
                            // '?') still puts any received text into rec and uses up one try.
                            if (error != 0)
                            {
                                if (readCnt != 0)
                                {
                                    rec = AscArr2Str(recByte).TrimEnd('\0');
                                }
                                retry--;
                            }
                            else
                            {
                                if (readCnt != 0)
                                {
                                    byte TempChecksum = 0;
                                    String sTemp = AscArr2Str(recByte).TrimEnd('\0');
                                    if (io.useChecksum == (int)ECheckSum.Enable)
                                    {
                                        // The reply checksum is the sum of every byte except the
                                        // last two characters, compared with those two as
                                        // uppercase hex. For example, reply "!0182" gives readCnt
                                        // 5; '!'+'0'+'1' = 0x21+0x30+0x31 = 0x82 matches "82", and
                                        // rec becomes "!01".
                                        for (int i = 0; i < readCnt - 2; i++)
                                        {
                                            TempChecksum += recByte[i];
                                        }
                                        TempChecksum &= 0xFF;
                                        if (string.Format("{0:X2}", TempChecksum) == sTemp.Substring((readCnt - 2), 2))
                                        {
                                            // On success rec holds the reply without its two
                                            // checksum characters and without '\r'.
                                            rec = sTemp.Substring(0, readCnt - 2);
                                            #region Success Performning Command
                                            // Only Normal and Polling commands post a success
                                            // event; other command types return success without
                                            // one.
                                            if (p.cmdType == (int)ECmdType.Normal)
                                            {
                                                EventCenter.ConfigEvent((int)EPostEvent.NormalCmd, DateTime.Now.ToShortTimeString() + " :: " + p.cmdName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                            }
                                            else if (p.cmdType == (int)ECmdType.Polling)
                                            {
                                                EventCenter.ConfigEvent((int)EPostEvent.PollingCmd, DateTime.Now.ToShortTimeString() + " :: " + p.cmdName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                            }
                                            return (short)EError.NoError;
                                            #endregion // Success Performning Command
                                        }
                                        // The ChechSum errro
                                        retry--;
                                        // On a checksum mismatch rec keeps the whole received
                                        // text, checksum included, and error becomes
                                        // EError.ComCheckSum; the frame is sent again if tries
                                        // remain.
                                        rec = sTemp;
                                        error = (short)EError.ComCheckSum;
                                    }
                                    else // DCON w/o checksum
                                    {
                                        // Without checksum, any reply that ReadResp accepted
                                        // (starting with '!' or '>') counts as success and is
                                        // returned whole in rec.
                                        rec = sTemp;
                                        #region Success Performning Command
                                        if (p.cmdType == (int)ECmdType.Normal)
                                        {
                                            // error is 0 on this path, so the status text shows
                                            // the ErrorCodeStr entry for code 0.
                                            EventCenter.ConfigEvent((int)EPostEvent.NormalCmd, DateTime.Now.ToShortTimeString() + " :: " + p.cmdName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[error] + ")");
                                        }
                                        else if (p.cmdType == (int)ECmdType.Polling)
                                        {
                                            EventCenter.ConfigEvent((int)EPostEvent.PollingCmd, DateTime.Now.ToShortTimeString() + " :: " + p.cmdName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[error] + ")");
                                        }
                                        return (short)EError.NoError;
                                            #endregion // Success Performning Command
                                    }
                                }
                                else
                                {
                                    // A reply that is only '\r' (readCnt 0) uses up a try and
                                    // leaves rec empty.
                                    retry--;
                                }
                            }//if(error..)

                        }
                        catch (System.IO.IOException e)
                        {
                            // An IOException while reading ends all tries at once with
                            // EError.Connection, and no failure event is posted.
                            EventCenter.Raise("Receive DCON Response from COM" + io.usePort.ToString() + " Failed", e.Message);
                            return (short)EError.Connection;
                        }
                        // End READ Response
                        #endregion // Read Response
                    }
                    while (retry > 0);//doWhile

                    #region Failed Command
                    // After the last failed try one failure event is posted, its kind chosen by
                    // command type: Polling gives PollingRetry, Normal gives NormalFailed and
                    // Unknown gives CmdBase. The last error code is then returned.
                    if (p.cmdType == (int)ECmdType.Polling)
                    {
                        EventCenter.ConfigEvent((int)EPostEvent.PollingRetry, DateTime.Now.ToShortTimeString() + " :: " + p.cmdName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[error] + ")");
                    }
                    else if (p.cmdType == (int)ECmdType.Normal)
                    {
                        EventCenter.ConfigEvent((int)EPostEvent.NormalFailed, DateTime.Now.ToShortTimeString() + " :: " + p.cmdName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[error] + ")");
                    }
                    else if (p.cmdType == (int)ECmdType.Unknown)
                    {
                        EventCenter.ConfigEvent((int)EPostEvent.CmdBase, DateTime.Now.ToShortTimeString() + " :: " + p.cmdName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[error] + ")");
                    }
                    return error;
                    #endregion // Failed Command
                } // if (client != null)
                else
                {
                    return (short)EError.Connection;
                }
            }//if(io.useProtocol..
            else
            {
                return (short)EError.Option;
            }
        }

        #endregion  // DCON Command

        #region Modbus Command
        //----------------------------------------------------------------
        //  name: doModbusCmd()
        //  function: execute Modbus command
        //  input:  
        //      io:  Client Comm settings
        //      p:   command debug for generating log info
        //      sendCnt: number of bytes sent as Modbus request
        //      cmdByte: array conatins the command address, size should match sendCnt
        //      readCnt: holds (and is overwritten with) the number of bytes in the response
        //      recBuf:  holds (and is overwritten with) the bytes of the actual response struture
        //      wT       holds (and is overwritten with) the measured response time
        //  output: None
        //  return: 0 : command executed successfully
        //          -3: excueted failed
        //----------------------------------------------------------------    
        public static short doModbusCmd(CIO io,
                                    CmdDebug p,
                                    short sendCnt,
                                    byte[] cmdByte,
                                    ref short readCnt,
                                    byte[] recBuf,
                                    ref short wT)
        {
            // Starts at -1 and is overwritten by every ReadResp call, so the returned value is the
            // result of the final try.
            short error = -1;
            byte[] bData = new byte[1024];
            byte[] readByte = new byte[1024];
            // Outgoing RTU frame: the sendCnt request bytes plus two CRC bytes.
            byte[] command = new byte[(sendCnt + 2)];
            String tmp = String.Empty;
            // Unlike doDCONCmd, a missing client makes this method return EError.Timeout, without
            // sending anything.
            ClientInterface client = GetClient(io);
            // p.rec is the text form of the reply; it is cleared first so a failed call does not
            // show an older reply.
            p.rec = String.Empty;

            if (client != null)
            {
                // As in doDCONCmd, a non-positive io.retry is raised to 1 on the shared CIO.
                if (io.retry <= 0)
                {
                    io.retry = 1;
                }
                short retry = io.retry; // the setting stays for the next command
                // p.cmd is saved once and the CRC text is appended to this saved copy on each try,
                // so retries do not keep lengthening p.cmd.
                string cmdText = p.cmd;

                do
                {
                    // Here the count drops at the top of every try, so io.retry = 3 sends the
                    // request at most three times, whatever the failure.
                    retry--;

                    if (io.useProtocol == (int)EProtocol.ModbusRTU)
                    {
                        // bData holds exactly the sendCnt request bytes so the CRC covers only
                        // them; cmdByte must have at least sendCnt entries.
                        bData = new byte[sendCnt];
                        for (int i = 0; i < sendCnt; i++)
                        {
                            command[i] = cmdByte[i];
                            bData[i] = cmdByte[i];
                        }
                        // The two CRC bytes are appended in the order Modbus.CalculateCrc returns
                        // them, and the reply check below expects the same order.
                        byte[] tmpArr = Modbus.CalculateCrc(bData, sendCnt);
                        // The logged command is the saved request text followed by both CRC bytes,
                        // each as two uppercase hex digits.
                        p.cmd = cmdText + String.Format(" {0:X2}", tmpArr[0]) + " " + String.Format("{0:X2}", tmpArr[1]);
                        command[sendCnt] = tmpArr[0];
                        command[sendCnt + 1] = tmpArr[1];
                        // Writes only to the serial port; when it is closed nothing is sent and
                        // the read below times out.
                        if (client._IOPort.IsOpen)
                        {
                            client._IOPort.DiscardOutBuffer();
                            client._IOPort.DiscardInBuffer();
                            client._IOPort.Write(command, 0, sendCnt + 2);
                        }
                    }
                    else if (io.useProtocol == (int)EProtocol.ModbusASCII)
                    {
                        // ASCII framing: ':' then each byte as two uppercase hex characters, the
                        // LRC as two more, then CR LF. For example, bytes {0x01, 0x03} give ':',
                        // "0103", two LRC characters and CR LF, 9 bytes in all.
                        tmp = ":";
                        bData = new byte[sendCnt];
                        for (int i = 0; i < sendCnt; i++)
                        {
                            tmp += String.Format("{0:X2}", cmdByte[i]);
                            bData[i] = cmdByte[i];
                        }
                        tmp += String.Format("{0:X2}", Modbus.CalculateLrc(bData));
                        tmp += "\r\n";

                        byte[] temByte = Str2AscArr(tmp);

                        if (client._IOPort.IsOpen)
                        {
                            client._IOPort.DiscardOutBuffer();
                            client._IOPort.DiscardInBuffer();
                            // tmp.Length equals the byte count of temByte because every character
                            // in the frame is ASCII.
                            client._IOPort.Write(temByte, 0, tmp.Length);
                        }

                    }

                    // The io.delayTime pause comes before ReadResp starts its own clock, so the
                    // longest wait per try is the delay plus io.useTimeout.
                    System.Threading.Thread.Sleep(io.delayTime);

                    // ReadResp fills readByte and readCnt; readByte is not cleared between tries.
                    error = ReadResp(client, io, ref readCnt, readByte, ref wT);

                    if (error == (short)EError.NoError)
                    {
                        
                        p.rec = String.Empty;
                        if (io.useProtocol == (int)EProtocol.ModbusRTU)
                        {
                            // The raw reply is copied into the caller's recBuf, which must hold
                            // readCnt bytes, and shown as hex with a space after each byte, for
                            // example "01 03 02 00 0A ".
                            for (int i = 0; i < readCnt; i++)
                            {
                                recBuf[i] = readByte[i];
                                p.rec += String.Format("{0:X2} ", recBuf[i]);
                            }
                            #region Check Receievd Data
                            // Byte 1 of an RTU frame is the function code. A reply whose function
                            // code differs from the request's, such as a Modbus exception reply
                            // with the high bit set, gives EError.ModbusCmd.
                            if (recBuf[1] != command[1])
                            {
                                error = (short)EError.ModbusCmd;
                            }
                            else
                            {
                                // The CRC is recomputed over every byte except the last two and
                                // compared with those two in send order. A mismatch gives
                                // EError.ModbusCRC and another try if any remain.
                                bData = new byte[readCnt - 2];
                                for (int i = 0; i < readCnt - 2; i++)
                                {
                                    bData[i] = recBuf[i];
                                }
                                byte[] tmpData = Modbus.CalculateCrc(bData, readCnt - 2);
                                if (recBuf[readCnt - 2] != tmpData[0] ||
                                    recBuf[readCnt - 1] != tmpData[1])
                                {
                                    error = (short)EError.ModbusCRC;
                                }
                                else
                                {
                                    #region Success Performning Command
                                    // Only Normal and Polling commands post a success event; every
                                    // command type returns NoError here.
                                    if (p.cmdType == (int)ECmdType.Normal)
                                    {
                                        EventCenter.ConfigEvent((int)EPostEvent.NormalCmd, DateTime.Now.ToShortTimeString()
                                                                + " :: " + p.cmdName
                                                                + "[ " + p.cmd + " ]; "
                                                                + "[ " + p.rec + " ]; "
                                                                + "[ " + wT.ToString() + " ]",
                                                        " (" + Var.ErrorCodeStr[error] + ")");
                                    }
                                    else if (p.cmdType == (int)ECmdType.Polling)
                                    {
                                        EventCenter.ConfigEvent((int)EPostEvent.PollingCmd, DateTime.Now.ToShortTimeString()
                                                                + " :: " + p.cmdName
                                                                + "[ " + p.cmd + " ]; "
                                                                + "[ " + p.rec + " ]; "
                                                                + "[ " + wT.ToString() + " ]",
                                                        " (" + Var.ErrorCodeStr[error] + ")");
                                    }
                                    #endregion // Sucess Performning Command
                                    return (short)EError.NoError;
                                }
                            }
                            #endregion // Check Receievd Data
                        }
                        else if (io.useProtocol == (int)EProtocol.ModbusASCII)
                        {
                            if (readByte[0] != (byte)':')
                            {
                                error = (short)EError.ModbusCmd;
                            }
                            else
                            {
                                // ReadResp stops at '\n' and turns the '\r' into a zero, with
                                // readCnt counting ':' and every hex character. For ':' followed
                                // by four data characters, two LRC characters and CR LF, readCnt
                                // is 7: Substring(1, 4) takes the data hex and Substring(5, 2) the
                                // LRC pair.
                                p.rec = AscArr2Str(readByte).TrimEnd('\0');
                                // The data hex is turned back into bytes and copied into recBuf,
                                // which must hold at least half of readCnt - 3 bytes.
                                byte[] tmp1 = Modbus.ModbusASCIIToByte(p.rec.Substring(1, readCnt - 3));
                                for (int i = 0; i < tmp1.Length; i++)
                                {
                                    recBuf[i] = tmp1[i];
                                }
                                // The LRC is recomputed over the decoded bytes and compared with
                                // the received pair read as a base-16 number; a mismatch gives
                                // EError.ModbusCRC.
                                byte Chksum = Modbus.CalculateLrc(tmp1);
                                if (Chksum != Convert.ToByte(p.rec.Substring(readCnt - 2, 2), 16))
                                {
                                    error = (short)EError.ModbusCRC;
                                }
                                else
                                {
                                    #region Success Performning Command
                                    if (p.cmdType == (int)ECmdType.Normal)
                                    {
                                        EventCenter.ConfigEvent((int)EPostEvent.NormalCmd,
                                                                DateTime.Now.ToShortTimeString()
                                                                + " :: " + p.cmdName
                                                                + "[ " + p.cmd + " ]; "
                                                                + "[ " + p.rec + " ]; "
                                                                + "[ " + wT.ToString() + " ]",
                                                        " (" + Var.ErrorCodeStr[error] + ")");
                                    }
                                    else if (p.cmdType == (int)ECmdType.Polling)
                                    {
                                        EventCenter.ConfigEvent((int)EPostEvent.PollingCmd,
                                                                DateTime.Now.ToShortTimeString()
                                                                + " :: " + p.cmdName
                                                                + "[ " + p.cmd + " ]; "
                                                                + "[ " + p.rec + " ]; "
                                                                + "[ " + wT.ToString() + " ]",
                                                        " (" + Var.ErrorCodeStr[error] + ")");
                                    }
                                    #endregion // Success Performning Command
                                    return (short)EError.NoError;
                                }
                            }
                        }
                    }
                }
                while (retry > 0);
                // When every try has failed, one failure event is posted by command type, as in
                // doDCONCmd, and the final error is returned.
                if (p.cmdType == (int)ECmdType.Polling)
                {
                    EventCenter.ConfigEvent((int)EPostEvent.PollingRetry,
                                            DateTime.Now.ToShortTimeString()
                                            + " :: " + p.cmdName
                                            + "[ " + p.cmd + " ]; "
                                            + "[ " + p.rec + " ]; "
                                            + "[ " + wT.ToString() + " ms]",
                                    " (" + Var.ErrorCodeStr[error] + ")");
                }
                else if (p.cmdType == (int)ECmdType.Normal)
                {
                    EventCenter.ConfigEvent((int)EPostEvent.NormalFailed,
                                            DateTime.Now.ToShortTimeString()
                                            + " :: " + p.cmdName
                                            + "[ " + p.cmd + " ]; "
                                            + "[ " + p.rec + " ]; "
                                            + "[ " + wT.ToString() + " ms]",
                                    " (" + Var.ErrorCodeStr[error] + ")");
                }
                else if (p.cmdType == (int)ECmdType.Unknown)
                {
                    EventCenter.ConfigEvent((int)EPostEvent.CmdBase,
                                            DateTime.Now.ToShortTimeString()
                                            + " :: " + p.cmdName
                                            + "[ " + p.cmd + " ]; "
                                            + "[ " + p.rec + " ]; "
                                            + "[ " + wT.ToString() + " ms]",
                                    " (" + Var.ErrorCodeStr[error] + ")");
                }
                return error;
            }
            else
            {
                return (short)EError.Timeout;
            }
        }

        #endregion // Modbus Command

        #region Get Client
        //============================================================
        //   name: GetClient(CIO io)
        //   function: get client interface from container
        //   input: 
        //          io  Client Communication interface
        //          io.useInterface : COM or TCP/IP
        //          io.usePort  : Comport or IPAdress
        //   return: client interface instance if exist
	    //              null | 0 if not exist crnrntly
        //=============================================================
        public static ClientInterface GetClient(CIO io)
        {
            // Linear scan that returns the first entry whose type equals io.useInterface and whose
            // port number equals io.usePort; for TCP this is the server port given to tcp_Open.
            // Returns null when nothing matches or the container is empty.
            ClientInterface client = null;
            if (InterfaceContainer.Count > 0)
            {
                for (int i = 0; i < InterfaceContainer.Count; i++)
                {
                    if (InterfaceContainer[i].interfaceType == io.useInterface && InterfaceContainer[i].portIndex == io.usePort)
                    {
                        client = InterfaceContainer[i];
                        break;
                    }
                }
            }
            return client;
        }

        //---------------------------------------------------------
        //  name: GetClient(short interfaceType, short portIndex)
        //  function: get client interface from container
        //  input: 
        //  output: None
        //  return: client interface instance if exist
        //          null valuie does not exist crnrntly
        //---------------------------------------------------------
        public static ClientInterface GetClient(short interfaceType, short portIndex)
        {
            // Same first-match scan keyed by an explicit type and port number; the COM setting
            // routines use it.
            ClientInterface client = null;
            if (InterfaceContainer.Count > 0)
            {
                for (int i = 0; i < InterfaceContainer.Count; i++)
                {
                    if (InterfaceContainer[i].interfaceType == interfaceType && InterfaceContainer[i].portIndex == portIndex)
                    {
                        client = InterfaceContainer[i];
                        break;
                    }
                }
            }
            return client;
        }
        #endregion // Get Client

        #region Read Response
        //==============================================================
        //   name: ReadResp()
        //   function: read response
        //   input: 
        //          client
        //          io  : IO setting of compoort
        //   output: 
        //          recCnt: the count of received character
        //          recBuf: the raw data of received character
        //          wT  : read response time
        //   return: 0: read successfully
        //           ohers error number see table.
        //=============================================================
        public static short ReadResp(ClientInterface client, CIO io, ref short recCnt, byte[] recBuf, ref short wT)
        {
            // Every elapsed time below is the tick difference times 1000 divided by Frequency, in
            // whole milliseconds; for example, 2,500,000 ticks at 10,000,000 per second is 250 ms.
            HiResTimer hiTimer = new HiResTimer();
            long startTime = 0;
            // Milliseconds since start at which the latest Modbus RTU byte arrived; the silent-gap
            // test that ends an RTU frame measures from here.
            long lastTime = 0;
            // Write position in recBuf, which at the end of a frame is also the received count.
            short i = 0;
            // Default result: if no complete reply arrives within io.useTimeout, the method
            // returns EError.Timeout.
            short error = (short)EError.Timeout;
            // Silence in milliseconds after the last RTU byte that ends a frame, picked from
            // io.useBaudrate; rates not listed use 16.
            int modbusWait = 0;
            // Set once the first RTU byte arrives, so the silent-gap test cannot end a frame that
            // has not started.
            short modbusFlag = 0;

            // The clock starts here, after any delay the caller has already slept, so
            // io.useTimeout covers only the polling below.
            startTime = hiTimer.Value;

            if (client != null)
            {
                /************************************************
                 *  Read Response From COM
                 *****************************************************/
                #region Read Response From COM
                if (io.useInterface == (int)EInterface.COM)
                {
                    if (io.useProtocol == (int)EProtocol.ModbusRTU)
                    {
                        // The gap is chosen from the CIO setting, not read from the SerialPort, so
                        // it follows io.useBaudrate even if the port runs at another rate.
                        switch (io.useBaudrate)
                        {
                            case (int)EBaudrate.B9600:
                                modbusWait = 8;
                                break;
                            case (int)EBaudrate.B19200:
                                modbusWait = 12;
                                break;
                            case (int)EBaudrate.B38400:
                                modbusWait = 15;
                                break;
                            case (int)EBaudrate.B57600:
                                modbusWait = 17;
                                break;
                            case (int)EBaudrate.B76800:
                                modbusWait = 20;
                                break;
                            case (int)EBaudrate.B115200:
                                modbusWait = 40;
                                break;
                            case (int)EBaudrate.B230400:
                                modbusWait = 50;
                                break;
                            case (int)EBaudrate.B921600:
                                modbusWait = 65;
                                break;
                            default:
                                modbusWait = 16;
                                break;
                        }
                    }
					// Polls without sleeping until io.useTimeout milliseconds have passed since
					// start; each pass reads whatever bytes are waiting.
					while ((hiTimer.Value - startTime)*1000/hiTimer.Frequency <
                        io.useTimeout)
                    {
                        int num = 0;
                        try
                        {
                            // A closed port ends polling at once, which leads to the Timeout
                            // result below.
                            if (client._IOPort.IsOpen)
                            {
                                num = client._IOPort.BytesToRead;
                            }
                            else
                            {
                                break;
                            }
                        }
                        catch (System.IO.IOException e)
                        {
                            // A failure to query BytesToRead is reported, and the pass continues
                            // with zero bytes.
                            EventCenter.Raise("Exception to Read Comport data " + e.Message, "Read Comport read bytes Error");
                        }


                        byte[] read = new byte[num];
                        try
                        {
                            if (num > 0)
                            {
                                if (client._IOPort.IsOpen)
                                {
                                    client._IOPort.Read(read, 0, num);
                                }
                                else
                                {
                                    // If the port closes between the count and the read, -1 is
                                    // returned directly and wT is not set.
                                    return -1;
                                }
                                
                                for (int j = 0; j < read.Length; j++)
                                {
                                    // A reply longer than recBuf ends with EError.DataFormat
                                    // instead of writing past the buffer.
                                    if (i >= recBuf.Length)
                                    {
                                        i = 0;
                                        wT = (short)((hiTimer.Value - startTime)*1000/hiTimer.Frequency);
                                        return (short)EError.DataFormat;
                                    }
                                    #region Received Byte
                                    // DCON framing: zero bytes are ignored, the first byte must be
                                    // '!', '>' or '?', and '\r' ends the reply.
                                    if (io.useProtocol == (int)EProtocol.DCON)
                                    {
                                        if (read[j] != 0)
                                        {
                                            recBuf[i] = read[j];
                                            if (read[j] == (byte)'\r')
                                            {
                                                // recCnt is the number of characters before '\r',
                                                // and the '\r' is replaced by a zero so the buffer
                                                // reads as a terminated string; "!0182" followed by
                                                // '\r' gives recCnt 5.
                                                recCnt = i;
                                                recBuf[i] = (byte)'\0';
                                                i = 0;
                                                wT = (short)((hiTimer.Value - startTime)*1000/hiTimer.Frequency);
                                                // A reply that starts with '?' is complete but is
                                                // reported as EError.DataFormat.
                                                if (recBuf[0] == (byte)'?')
                                                {
                                                    return (short)EError.DataFormat;
                                                }
                                                else
                                                {
                                                    return (short)EError.NoError;
                                                }
                                            }
                                            else if ((recBuf[0] != (byte)'!') && (recBuf[0] != (byte)'>') && (recBuf[0] != (byte)'?'))
                                            {
                                                // Any other first byte rejects the reply at once:
                                                // that byte is zeroed and EError.DataFormat is
                                                // returned without waiting for '\r'.
                                                recBuf[0] = (byte)'\0';
                                                i = 0;                                       
                                                wT = (short)((hiTimer.Value - startTime)*1000/hiTimer.Frequency);
                                                return (short)EError.DataFormat;
                                            }
                                            else
                                            {
                                                i++;
                                            }
                                        }
                                    }
                                    else if (io.useProtocol == (int)EProtocol.ModbusRTU)
                                    {
                                        // RTU frames have no end marker, so every byte is stored,
                                        // zeros included, and its arrival time is recorded for the
                                        // silent-gap test below.
                                        recBuf[i] = read[j];
                                        i++;
                                        lastTime = (hiTimer.Value - startTime)*1000/hiTimer.Frequency;
                                        modbusFlag = 1;
                                    }
                                    else if (io.useProtocol == (int)EProtocol.ModbusASCII)
                                    {
                                        // Modbus ASCII framing: zero bytes are ignored, the first
                                        // byte must be ':', and '\n' ends the reply.
                                        if (read[j] != 0)
                                        {
                                            recBuf[i] = read[j];
                                            // A '\n' as the very first byte does not end the
                                            // reply; it fails the ':' test in the next branch
                                            // instead.
                                            if (read[j] == (byte)'\n' && i > 0)
                                            {
                                                // recCnt leaves out the '\r' before the '\n', and
                                                // that '\r' becomes a zero; ':' plus six hex
                                                // characters plus CR LF gives recCnt 7.
                                                recCnt = (short)(i - 1);
                                                recBuf[i - 1] = (byte)'\0';
                                                i = 0;
                                                wT = (short)((hiTimer.Value - startTime)*1000/hiTimer.Frequency);
                                                if (recBuf[0] != (byte)':')
                                                {
                                                    return (short)EError.DataFormat;
                                                }
                                                else
                                                {
                                                    return (short)EError.NoError;
                                                }
                                            }
                                            else if (recBuf[0] != (byte)':')
                                            {
                                                recBuf[0] = (byte)'\0';
                                                i = 0;                                                
                                                wT = (short)((hiTimer.Value - startTime)*1000/hiTimer.Frequency);
                                                return (short)EError.DataFormat;
                                            }
                                            else
                                            {
                                                i++;
                                            }
                                        }
                                    }
                                    #endregion //Received Byte
                                }
                            }//if (num > 0)
                        }
                        catch (System.Exception e)
                        {
                            // Any exception while reading is reported, and polling continues until
                            // the timeout.
                            EventCenter.Raise("Exception to Read Comport data " + e.Message, "Read Comport Response Error");
                        }
                        // RTU end of frame: once a byte has arrived, a silence longer than
                        // modbusWait ends the reply. At 9600 baud (8 ms), a last byte at 30 ms and
                        // a check at 39 ms give 9 > 8, so recCnt = i and EError.NoError are
                        // returned.
                        if (io.useProtocol == (int)EProtocol.ModbusRTU &&
                            modbusFlag == 1 &&
                            ((hiTimer.Value - startTime)*1000/hiTimer.Frequency - lastTime) > modbusWait)
                        {
                            wT = (short)((hiTimer.Value - startTime)*1000/hiTimer.Frequency);
                            recCnt = i;
                            return (short)EError.NoError;
                        }
                    }//while
                    #region Time Out
                    // Timeout: wT is set to the full elapsed time, error is still EError.Timeout,
                    // and recCnt is left unchanged even if part of a reply was stored.
                    wT = (short)((hiTimer.Value - startTime)*1000/hiTimer.Frequency);
                    return error;
                    #endregion //Time Out                   
                }
                #endregion // Read Response From COM

                /************************************************
                 *  Read Response From TCP/IP
                 *****************************************************/
                if (io.useInterface == (int)EInterface.TCPIP)
                {
                    // TCP replies are always read with DCON framing, whatever io.useProtocol says:
                    // one byte at a time up to '\r'.
                    NetworkStream serverStream = client._TCPPort.GetStream();
                    // a DCON reply up to '\r', as from COM
                    while ((hiTimer.Value - startTime)*1000/hiTimer.Frequency < io.useTimeout)
                    {
                        // ReadByte is called only when DataAvailable is true. No data, a zero byte
                        // or end of stream (-1) all give b <= 0 and a 1 ms sleep before the next
                        // check.
                        int b = serverStream.DataAvailable ? serverStream.ReadByte() : 0;
                        if (b <= 0)
                        {
                            Thread.Sleep(1);
                            continue;
                        }
                        recBuf[i] = (byte)b;
                        // On '\r', recCnt is the count before it and the '\r' becomes a zero, as
                        // on COM; a reply starting with '?' gives EError.DataFormat.
                        if (b == '\r')
                        {
                            recCnt = i;
                            recBuf[i] = (byte)'\0';
                            error = (recBuf[0] == (byte)'?') ? (short)EError.DataFormat : (short)EError.NoError;
                            break;
                        }
                        // A first byte other than '!', '>' or '?' ends with EError.DataFormat;
                        // otherwise i moves on, and reaching recBuf.Length also ends with
                        // EError.DataFormat.
                        if ((recBuf[0] != (byte)'!' && recBuf[0] != (byte)'>' && recBuf[0] != (byte)'?') || ++i >= recBuf.Length)
                        {
                            error = (short)EError.DataFormat;
                            break;
                        }
                    }
                    // wT is set for every TCP outcome, including a timeout.
                    wT = (short)((hiTimer.Value - startTime)*1000/hiTimer.Frequency);
                }
                // An interface type other than COM or TCP/IP reads nothing and returns
                // EError.Timeout without setting wT.
                return error;
            }
            // With a null client nothing is read, and EError.Timeout is returned with wT
            // unchanged.
            return error;
        }
        #endregion Read Response

        #region String Conversion
        // Name: Str2Arr
        // convert string to Byte array
        public static byte[] Str2Arr(string s)
        {
            // Encodes as UTF-16 little-endian with no byte order mark, two bytes per character;
            // for example, "AB" gives 41 00 42 00.
            UnicodeEncoding converter = new UnicodeEncoding();
            return converter.GetBytes(s);
        }

        // Name: Arr2Str
        // convert byte array to string
        public static string Arr2Str(byte[] buffer)
        {
            // Decodes the whole buffer as UTF-16 little-endian, two bytes per character.
            UnicodeEncoding converter = new UnicodeEncoding();
            string str = converter.GetString(buffer, 0, buffer.Length);
            return str;
        }

        // Name: Str2AscArr
        // Input:  s: string 
        // Output: none
        // return: ascii array
        public static byte[] Str2AscArr(string s)
        {
            // Goes through the UTF-16 bytes and converts them to ASCII, one byte per character;
            // characters outside ASCII become '?' under the default replacement fallback.
            return (Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Str2Arr(s)));
        }
        public static string AscArr2Str(byte[] b)
        {
            // Converts the whole array, trailing zeros included, which is why callers apply
            // TrimEnd('\0'); bytes above 0x7F become '?'.
            return (Encoding.Unicode.GetString(Encoding.Convert(Encoding.ASCII, Encoding.Unicode, b)));
        }
        #endregion // String Conversion

        #region Interface Container
        /// <summary>
        /// Interface container
        /// </summary>
        public static List<ClientInterface> InterfaceContainer = new List<ClientInterface>();
        #endregion // Interface Container
    }

}
