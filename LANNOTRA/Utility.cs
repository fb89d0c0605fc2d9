/*
 * Discovers I/O modules and registers them with IOAPI client lists. SearchBackPlane walks the
 * backplane slots on a port and slot range chosen from OSPlatform, which Init fills, while
 * SearchComport probes one serial port at every address, baud index, protocol and frame format
 * enabled in sOption. Both paths hand each found CIO to AddIOToSearchPort, which reads firmware
 * and protocol data, adds it to a client and reports it through EventCenter.FindIO. SearchComport
 * does nothing unless OpenCom has set PortOpen, and StopSearch or CloseCom clear SearchRun to end
 * it early. Plugin loaders and number-format helpers complete the class.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using LANNOTRA;
using System.Threading;

namespace LANNOTRA
{
    /// <summary>
    /// Search settings read by SearchComport; the bool flags choose which protocols, checksum modes
    /// and frame formats are probed.
    /// </summary>
    public class SearchComportOption
    {
        public short portNumber;
        /// <summary>
        /// Holds boxed ints that are indexes into Var.BaudRateSelection, not baud rates;
        /// SearchComport unboxes each with a cast to int, so every entry must be of type int.
        /// </summary>
        public System.Collections.ArrayList baudrate = new System.Collections.ArrayList();
        /// <summary>
        /// Inclusive address range; SearchComport resets startAddress to 0 when it exceeds
        /// endAddress.
        /// </summary>
        public short startAddress;
        public short endAddress;
        /// <summary>
        /// Per-probe timeout copied into each probed CIO as useTimeout.
        /// </summary>
        public short useTimeout;
        /// <summary>
        /// noChecksum and needChecksum are independent: with both set, each DCON probe runs twice,
        /// once without and once with a checksum.
        /// </summary>
        public bool noChecksum;
        public bool needChecksum;
        public bool useDCON;
        public bool useRTU;
        public bool useASCII;
        /// <summary>
        /// For each protocol and checksum mode, only the first set flag among useN81, useN82,
        /// useEven and useOdd is probed, in that order.
        /// </summary>
        public bool useN81;
        public bool useN82;
        public bool useEven;
        public bool useOdd;
        public bool needRTSToggle;
        public bool needSetRTS;
        /// <summary>
        /// Defaults are port 1, addresses 0 to 255, a timeout of 300, and DCON without checksum in
        /// N-8-1, with baud indexes 10 then 6. A default search therefore sends 256 × 2 = 512 name
        /// requests.
        /// </summary>
        public  SearchComportOption()
        {
            portNumber = 1;  
            startAddress = 0;
            endAddress = 255;
            useTimeout = 300;
            noChecksum = true;
            needChecksum = false; 
            useDCON = true; 
            useRTU = false; 
            useASCII = false; 
            useN81 = true; 
            useN82 = false; 
            useEven = false; 
            useOdd = false; 
            needRTSToggle = false; 
            needSetRTS = false;
            baudrate.Add(10);
            baudrate.Add(6);
        }
    }

    public static class Utility
    {
        /// <summary>
        /// Must be assigned before SearchComport runs; it is not created here, so a null value
        /// makes the search throw a NullReferenceException.
        /// </summary>
        public static SearchComportOption sOption;
        public static List<ClientInterface> clientList = new List<ClientInterface>();
        public static string UseLanguage = string.Empty;
        /// <summary>
        /// Platform code filled by Init; the backplane methods compare it with enmWinNT, enmWinCE
        /// and enmWinCE5 to choose port and slot numbering, and with any other value each method
        /// keeps its own defaults.
        /// </summary>
        public static short OSPlatform = 0;
        /// <summary>
        /// True while SearchComport runs; clearing it makes the address loop stop before the next
        /// address.
        /// </summary>
        public static bool SearchRun = false;
        /// <summary>
        /// Set by OpenCom; SearchComport probes only while it is true.
        /// </summary>
        public static bool PortOpen = false;
        /// <summary>
        /// Port opened by OpenCom and closed by StopSearch and CloseCom; SearchComport talks on
        /// sOption.portNumber, so that value should name the port opened here.
        /// </summary>
        public static short ServicePort = 1;
        private static CIO searchedIO = new CIO();

        public static string GetVersion()
        {
            System.Reflection.Assembly thisExe;
            thisExe = Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName name = thisExe.GetName();
            return name.Version.ToString();
        }

        /// <summary>
        /// Must run before the backplane methods, which rely on OSPlatform. Platform-detection
        /// failures fall back to enmWinNT and Document.Init failures are only printed, but an
        /// exception from Var.Init reaches the caller.
        /// </summary>
        public static void Init()
        {
            try
            {
                OSPlatform = (short)Platform.GetPlatForm();
            }
            catch (Exception ex)
            {
                // Falling back to WinNT makes the backplane methods choose port 0 and number slots
                // from 0.
                OSPlatform = Platforms.enmWinNT;
                Console.WriteLine("Exception to get platform ID " + ex.Message);
            }

            try
            {
                Document.Init();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception at Document Init " + ex.Message);
            }

            Var.Init();
        }

        /// <summary>
        /// Loads the assembly at path and runs the type named dllName.dllClass as an IPlugin with
        /// no I/O object. A missing type gives a null instance, so Execute throws. That, a failed
        /// load or cast, or an error inside Execute, is reported through EventCenter.Raise and
        /// returns false.
        /// </summary>
        public static bool LoadDLL(string path, string dllName, string dllClass)
        {
            try
            {
                Assembly asm = Assembly.LoadFrom(path);
                IPlugin plugin = (IPlugin)asm.CreateInstance(dllName + '.' + dllClass);
                plugin.Execute(null, false);
                return true;
            }
            catch (Exception ex)
            {
                // The exception message goes first and a context string naming the DLL and path
                // second.
                EventCenter.Raise(ex.Message, "Load DLL " + dllName + " from " + path);
                return false;
            }
        }

        /// <summary>
        /// Works like LoadDLL, but the type name comes from the module's namespace and class, and
        /// the plugin receives io and the offline flag. On any failure the module's port is closed
        /// before the error is raised, so a caller must reopen it for further traffic.
        /// </summary>
        public static bool LoadIO(string path, CIO io, bool ifOffline)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(path);
                IPlugin ioPlugin = (IPlugin)assembly.CreateInstance(io.module.moduleNameSpace + '.' + io.module.moduleClass);
                ioPlugin.Execute(io, ifOffline);
               
                return true;
            }
            catch (Exception ex)
            {
                IOAPI.uart_Close(io.usePort);
                EventCenter.Raise(ex.Message, "Load IO " + io.module.ID + " from " + path);
                return false;
            }
        }

        public static UInt32 FloatToHex(float fVal)
        {
            return Platform.FloatToHex(fVal);
        }

        /// <summary>
        /// Picks the backplane port from OSPlatform, 0 on WinNT and 1 on either WinCE variant, and
        /// writes it back through port; on other platforms the caller's value is opened unchanged.
        /// Returns true only when uart_Open returns 0.
        /// </summary>
        public static bool OpenBackPlaneCom(ref short port)
        {
            if (OSPlatform == Platforms.enmWinNT)
            {
                port = 0;
            }
            else if (OSPlatform == Platforms.enmWinCE || OSPlatform == Platforms.enmWinCE5)
            {
                port = 1;
            }

            if (IOAPI.uart_Open(port) == 0)
            {
                return true;
            }
            else
            {
                EventCenter.Raise("Can not open Backplane Comport " + port.ToString(), "Exception at OpenBackPlaneCom");
                return false;
            }
        }

        /// <summary>
        /// Queries one slot without opening or closing a port, so the backplane port must already
        /// be open. A failed query or an ID shorter than four characters yields an empty string,
        /// and io keeps whatever GetModuleName wrote into it.
        /// </summary>
        public static string SearchBackPlane(short slot, ref CIO io)
        {
            short ret = 0;
            Platform.ChangeToSlot((byte)slot);
            ret = Protocol.GetModuleName(slot, ref io);
            if (ret == 0)
            {
                string strTemp = io.module.ID;
                if (strTemp != string.Empty && (strTemp.Length >= 4))
                {
                    return strTemp;
                }

            }
            return string.Empty;
        }

        /// <summary>
        /// Closes the port OpenBackPlaneCom would choose, and port 0 on other platforms.
        /// </summary>
        public static void CloseBackPlaneCom()
        {
            short port = 0;
            if (OSPlatform == Platforms.enmWinNT)
            {
                port = 0;
            }
            else if (OSPlatform == Platforms.enmWinCE || OSPlatform == Platforms.enmWinCE5)
            {
                port = 1;
            }

            IOAPI.uart_Close(port);
        }

        /// <summary>
        /// Scans every backplane slot and registers each module found; results go to the client
        /// lists, and nothing is returned.
        /// </summary>
        public static void SearchBackPlane()
        {
            short ret = 0;
            byte slotStart = 0;
            // Defaults of slots 0 to 7 on port 0 are kept when OSPlatform is neither WinNT nor a
            // WinCE variant.
            byte slotEnd = 8;
            short backplanePort = 0;
            if (OSPlatform == Platforms.enmWinNT)
            {
                slotStart = 0;
                backplanePort = 0;
                // WinNT slots start at 0 and end before the platform's slot count.
                slotEnd = (byte)Platform.GetSlotCount();
            }
            else if (OSPlatform == Platforms.enmWinCE || OSPlatform == Platforms.enmWinCE5)
            {
                backplanePort = 1;
                slotStart = 1;
                // WinCE numbers slots from 1, so the exclusive end is count + 1; with 8 slots this
                // scans 1 to 8, while WinNT scans 0 to 7.
                slotEnd = (byte)(Platform.GetSlotCount() + 1);
            }

            // Nothing is scanned or cleared if the port fails to open.
            if (IOAPI.uart_Open(backplanePort) == 0)
            {
                // Done once, before the slot loop, so modules added during this scan are not
                // removed.
                ClearIO(0, backplanePort);
                for (byte slot = slotStart; slot < slotEnd; slot++)
                {
                    // A non-empty string from ChangeToSlot is taken as the module ID directly,
                    // without a name query.
                    string pnpString = Platform.ChangeToSlot(slot);
                    CIO io = new CIO();
                    // The ID starts empty and is filled only by one of the two paths below, so a
                    // slot that yields no ID is never registered.
                    io.module.ID = "";
                    io.usePort = backplanePort;
                    if (pnpString != string.Empty)
                    {
                        io.module.ID = pnpString;
                        io.slotLocate = slot;
                        Document.LoadModuleINI(io.module.ID, ref io);
                        AddIOToSearchPort(io);
                    }
                    else
                    {
                        // Otherwise the module is asked for its name, and only IDs of at least
                        // four characters are registered.
                        ret = Protocol.GetModuleName(slot, ref io);
                        if (ret == 0)
                        {
                            string strTemp = io.module.ID;
                            if (strTemp != string.Empty && (strTemp.Length >= 4))
                            {
                                io.slotLocate = slot;
                                Document.LoadModuleINI(strTemp, ref io);
                                AddIOToSearchPort(io);
                            }
                        }
                    }
                }
                IOAPI.uart_Close(backplanePort);
            }
        }
         
        /// <summary>
        /// Closes ServicePort and clears both flags; a running SearchComport sees SearchRun false
        /// before its next address and stops.
        /// </summary>
        public static void StopSearch()
        {
            IOAPI.uart_Close( ServicePort);
            SearchRun = false;
            PortOpen = false;
        }

        /// <summary>
        /// Has the same effect as StopSearch: clears SearchRun and PortOpen and closes ServicePort.
        /// </summary>
        public static void CloseCom( int port)
        {
            SearchRun = false;
            IOAPI.uart_Close(ServicePort);
            PortOpen = false;
        }


        /// <summary>
        /// Records port as ServicePort before trying to open it, so it is stored even when opening
        /// fails. On success it sets PortOpen and waits 100 ms before returning true; an exception
        /// is reported through EventCenter.Raise and leaves PortOpen unchanged.
        /// </summary>
        public static bool OpenCom(int port)
        {
            ServicePort = (short)port;
            try
            {
                if (IOAPI.uart_Open(ServicePort)==0)
                {
                    PortOpen = true;
                    Thread.Sleep(100);
                    return true;
                }
                else
                {
                    PortOpen = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Can not open Backplane Comport " + port.ToString());
                return false;
            }

        }

        // Search Serial Port
         public static void SearchComport()
         {
             // SearchRun is set first so StopSearch can clear it during the search. The loops run
             // address outermost, then baud index, then each enabled protocol. A port that is not
             // open skips the search, and SearchRun ends false either way.
             SearchRun = true;
             short port = sOption.portNumber;
             short ret = 0;
             string pnpString = string.Empty;
             if (PortOpen)
             {
                 // Clears the client for interface type 0 on this port; probe results found below
                 // are added afterwards.
                 ClearIO(0, port);

                 #region start funcoin by sOption setting
                 // An inverted range restarts at 0 instead of being swapped; for example 20 to 10
                 // becomes 0 to 10.
                 if (sOption.startAddress > sOption.endAddress)
                 {
                     sOption.startAddress = 0;
                 }
                 // Inclusive on both ends; the defaults 0 to 255 probe 256 addresses.
                 for (short address = sOption.startAddress; address <= sOption.endAddress; address++)
                 {
                     // Checked once per address, so a stop request takes effect only after every
                     // baud rate and format for the current address has been tried.
                     if (!SearchRun)
                     {
                         break;
                     }
                     for (short loop = 0; loop < sOption.baudrate.Count; loop++)
                     {
                         // Unboxes the index and looks up the actual rate in
                         // Var.BaudRateSelection.
                         int b = (int)sOption.baudrate[loop];
                         int baudrate = Var.BaudRateSelection[b];
                         // The rate changes once per baud index, and the frame format changes
                         // before each probe, so every probe below runs at this rate.
                         IOAPI.uart_ChangeBaudrate(port, baudrate);
                         #region use DCON
                         if (sOption.useDCON)
                         {
                             #region no Checksum
                             // Each probe below builds a fresh CIO, sets the port's frame format
                             // to match it, and sends a name request; a successful reply longer
                             // than three characters registers the module through
                             // AddIOToSearchPort.
                             if (sOption.noChecksum)
                             {
                                 #region N-8-1
                                 // N-8-1 takes precedence: if useN81 is set, the other three
                                 // formats are not probed for this protocol and checksum mode.
                                 if (sOption.useN81)
                                 {
                                     CIO io = new CIO();
                                     // Serial-port probes use slotLocate -1, while SearchBackPlane
                                     // stores the slot number there.
                                     io.slotLocate = -1;
                                     io.usePort = port;
                                     io.netAddress = address;
                                     io.useTimeout = sOption.useTimeout;
                                     io.useProtocol = (short)EProtocol.DCON;
                                     io.useChecksum = (short)ECheckSum.Disable;
                                     // Stores the index b, not the rate, so the rate can be looked
                                     // up again in Var.BaudRateSelection.
                                     io.useBaudrate = b;
                                     io.useDataBit = 8;
                                     io.useParity = (short)EParity.None;
                                     io.useStopBit = (short)EStopBit.One;
                                     // The UART format must be set before the request, because the
                                     // port may still carry the format of the previous probe.
                                     IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                     ret = Protocol.GetModuleName(io, ref pnpString);
                                     // The length check rejects short or empty replies even when
                                     // GetModuleName reports success.
                                     if (ret == 0 && pnpString.Length > 3)
                                     {
                                         io.module.ID = pnpString;
                                         AddIOToSearchPort(io);
                                     }
                                 }

                                 else if (sOption.useN82)
                                 {
                                     // Eight data bits, no parity, two stop bits.
                                     CIO io = new CIO();
                                     io.slotLocate = -1;
                                     io.usePort = port;
                                     io.netAddress = address;
                                     io.useTimeout = sOption.useTimeout;
                                     io.useProtocol = (short)EProtocol.DCON;
                                     io.useChecksum = (short)ECheckSum.Disable;
                                     io.useBaudrate = b;
                                     io.useDataBit = 8;
                                     io.useParity = (short)EParity.None;
                                     io.useStopBit = (short)EStopBit.Two;
                                     IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                     ret = Protocol.GetModuleName(io, ref pnpString);
                                     if (ret == 0 && pnpString.Length > 3)
                                     {
                                         io.module.ID = pnpString;
                                         AddIOToSearchPort(io);
                                     }
                                 }

                                 else if (sOption.useEven)
                                 {
                                     // Eight data bits, even parity, one stop bit.
                                     CIO io = new CIO();
                                     io.slotLocate = -1;
                                     io.usePort = port;
                                     io.netAddress = address;
                                     io.useTimeout = sOption.useTimeout;
                                     io.useProtocol = (short)EProtocol.DCON;
                                     io.useChecksum = (short)ECheckSum.Disable;
                                     io.useBaudrate = b;
                                     io.useDataBit = 8;
                                     io.useParity = (short)EParity.Even;
                                     io.useStopBit = (short)EStopBit.One;
                                     IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                     ret = Protocol.GetModuleName(io, ref pnpString);
                                     if (ret == 0 && pnpString.Length > 3)
                                     {
                                         io.module.ID = pnpString;
                                         AddIOToSearchPort(io);
                                     }
                                 }
                                 else if (sOption.useOdd)
                                 {
                                     // Eight data bits, odd parity, one stop bit.
                                     CIO io = new CIO();
                                     io.slotLocate = -1;
                                     io.usePort = port;
                                     io.netAddress = address;
                                     io.useTimeout = sOption.useTimeout;
                                     io.useProtocol = (short)EProtocol.DCON;
                                     io.useChecksum = (short)ECheckSum.Disable;
                                     io.useBaudrate = b;
                                     io.useDataBit = 8;
                                     io.useParity = (short)EParity.Odd;
                                     io.useStopBit = (short)EStopBit.One;
                                     IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                     ret = Protocol.GetModuleName(io, ref pnpString);
                                     if (ret == 0 && pnpString.Length > 3)
                                     {
                                         io.module.ID = pnpString;
                                         AddIOToSearchPort(io);
                                     }
                                 }
                                 #endregion
                             }
                             #endregion
                             #region need Checksum
                             // Checksum probes run after the plain ones at the same address and
                             // rate, so a module that answers in both modes is registered once per
                             // mode.
                             if (sOption.needChecksum)
                             {
                                 #region N-8-1
                                 if (sOption.useN81)
                                 {
                                     CIO io = new CIO();
                                     io.slotLocate = -1;
                                     io.usePort = port;
                                     io.netAddress = address;
                                     io.useTimeout = sOption.useTimeout;
                                     io.useProtocol = (short)EProtocol.DCON;
                                     io.useBaudrate = b;
                                     io.useDataBit = 8;
                                     io.useParity = (short)EParity.None;
                                     io.useStopBit = (short)EStopBit.One;
                                     // ECheckSum.Enable is the only difference from the matching
                                     // probe in the no-checksum block.
                                     io.useChecksum = (short)ECheckSum.Enable;
                                     IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                     ret = Protocol.GetModuleName(io, ref pnpString);
                                     if (ret == 0 && pnpString.Length > 3)
                                     {
                                         io.module.ID = pnpString;
                                         AddIOToSearchPort(io);
                                     }
                                 }

                                 else if (sOption.useN82)
                                 {
                                     CIO io = new CIO();
                                     io.slotLocate = -1;
                                     io.usePort = port;
                                     io.netAddress = address;
                                     io.useTimeout = sOption.useTimeout;
                                     io.useProtocol = (short)EProtocol.DCON;
                                     io.useBaudrate = b;
                                     io.useDataBit = 8;
                                     io.useParity = (short)EParity.None;
                                     io.useStopBit = (short)EStopBit.Two;
                                     io.useChecksum = (short)ECheckSum.Enable;
                                     IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                     ret = Protocol.GetModuleName(io, ref pnpString);
                                     if (ret == 0 && pnpString.Length > 3)
                                     {
                                         io.module.ID = pnpString;
                                         AddIOToSearchPort(io);
                                     }
                                 }

                                 else if (sOption.useEven)
                                 {
                                     CIO io = new CIO();
                                     io.slotLocate = -1;
                                     io.usePort = port;
                                     io.netAddress = address;
                                     io.useTimeout = sOption.useTimeout;
                                     io.useProtocol = (short)EProtocol.DCON;
                                     io.useBaudrate = b;
                                     io.useDataBit = 8;
                                     io.useParity = (short)EParity.Even;
                                     io.useStopBit = (short)EStopBit.One;
                                     io.useChecksum = (short)ECheckSum.Enable;
                                     IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                     ret = Protocol.GetModuleName(io, ref pnpString);
                                     if (ret == 0 && pnpString.Length > 3)
                                     {
                                         io.module.ID = pnpString;
                                         AddIOToSearchPort(io);
                                     }
                                 }
                                 else if (sOption.useOdd)
                                 {
                                     CIO io = new CIO();
                                     io.slotLocate = -1;
                                     io.usePort = port;
                                     io.netAddress = address;
                                     io.useTimeout = sOption.useTimeout;
                                     io.useProtocol = (short)EProtocol.DCON;
                                     io.useBaudrate = b;
                                     io.useDataBit = 8;
                                     io.useParity = (short)EParity.Odd;
                                     io.useStopBit = (short)EStopBit.One;
                                     io.useChecksum = (short)ECheckSum.Enable;
                                     IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                     ret = Protocol.GetModuleName(io, ref pnpString);
                                     if (ret == 0 && pnpString.Length > 3)
                                     {
                                         io.module.ID = pnpString;
                                         AddIOToSearchPort(io);
                                     }
                                 }
                                 #endregion
                             }
                             #endregion
                         }
                         #endregion
                         #region use RTU
                         // Modbus RTU probes ignore both checksum flags and always use
                         // ECheckSum.Disable, with the same format precedence as DCON.
                         if (sOption.useRTU)
                         {
                             #region N-8-1
                             if (sOption.useN81)
                             {
                                 CIO io = new CIO();
                                 io.slotLocate = -1;
                                 io.usePort = port;
                                 io.netAddress = address;
                                 io.useTimeout = sOption.useTimeout;
                                 io.useProtocol = (short)EProtocol.ModbusRTU;
                                 io.useBaudrate = b;
                                 io.useDataBit = 8;
                                 io.useParity = (short)EParity.None;
                                 io.useStopBit = (short)EStopBit.One;
                                 io.useChecksum = (short)ECheckSum.Disable;
                                 IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                 ret = Protocol.GetModuleName(io, ref pnpString);
                                 if (ret == 0 && pnpString.Length > 3)
                                 {
                                     io.module.ID = pnpString;
                                     AddIOToSearchPort(io);
                                 }
                             }

                             else if (sOption.useN82)
                             {
                                 CIO io = new CIO();
                                 io.slotLocate = -1;
                                 io.usePort = port;
                                 io.netAddress = address;

                                 io.useTimeout = sOption.useTimeout;
                                 io.useProtocol = (short)EProtocol.ModbusRTU;
                                 io.useBaudrate = b;
                                 io.useDataBit = 8;
                                 io.useParity = (short)EParity.None;
                                 io.useChecksum = (short)ECheckSum.Disable;
                                 io.useStopBit = (short)EStopBit.Two;
                                 IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                 ret = Protocol.GetModuleName(io, ref pnpString);
                                 if (ret == 0 && pnpString.Length > 3)
                                 {
                                     io.module.ID = pnpString;
                                     AddIOToSearchPort(io);
                                 }
                             }

                             else if (sOption.useEven)
                             {
                                 CIO io = new CIO();
                                 io.slotLocate = -1;
                                 io.usePort = port;
                                 io.netAddress = address;
                                 io.useTimeout = sOption.useTimeout;
                                 io.useProtocol = (short)EProtocol.ModbusRTU;
                                 io.useBaudrate = b;
                                 io.useDataBit = 8;
                                 io.useChecksum = (short)ECheckSum.Disable;
                                 io.useParity = (short)EParity.Even;
                                 io.useStopBit = (short)EStopBit.One;
                                 IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                 ret = Protocol.GetModuleName(io, ref pnpString);
                                 if (ret == 0 && pnpString.Length > 3)
                                 {
                                     io.module.ID = pnpString;
                                     AddIOToSearchPort(io);
                                 }
                             }
                             else if (sOption.useOdd)
                             {
                                 CIO io = new CIO();
                                 io.slotLocate = -1;
                                 io.usePort = port;
                                 io.netAddress = address;
                                 io.useTimeout = sOption.useTimeout;
                                 io.useProtocol = (short)EProtocol.ModbusRTU;
                                 io.useBaudrate = b;
                                 io.useDataBit = 8;
                                 io.useChecksum = (short)ECheckSum.Disable;
                                 io.useParity = (short)EParity.Odd;
                                 io.useStopBit = (short)EStopBit.One;
                                 IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                 ret = Protocol.GetModuleName(io, ref pnpString);
                                 if (ret == 0 && pnpString.Length > 3)
                                 {
                                     io.module.ID = pnpString;
                                     AddIOToSearchPort(io);
                                 }
                             }
                             #endregion
                         }
                         #endregion
                         #region use ASCII
                         // Modbus ASCII probes follow the same pattern with EProtocol.ModbusASCII
                         // and no checksum setting.
                         if (sOption.useASCII)
                         {
                             #region N-8-1
                             if (sOption.useN81)
                             {
                                 CIO io = new CIO();
                                 io.slotLocate = -1;
                                 io.usePort = port;
                                 io.netAddress = address;
                                 io.useTimeout = sOption.useTimeout;
                                 io.useProtocol = (short)EProtocol.ModbusASCII;
                                 io.useBaudrate = b;
                                 io.useDataBit = 8;
                                 io.useParity = (short)EParity.None;
                                 io.useStopBit = (short)EStopBit.One;
                                 io.useChecksum = (short)ECheckSum.Disable;
                                 IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                 ret = Protocol.GetModuleName(io, ref pnpString);
                                 if (ret == 0 && pnpString.Length > 3)
                                 {
                                     io.module.ID = pnpString;
                                     AddIOToSearchPort(io);
                                 }
                             }

                             else if (sOption.useN82)
                             {
                                 CIO io = new CIO();
                                 io.slotLocate = -1;
                                 io.usePort = port;
                                 io.netAddress = address;
                                 io.useTimeout = sOption.useTimeout;
                                 io.useProtocol = (short)EProtocol.ModbusASCII;
                                 io.useBaudrate = b;
                                 io.useDataBit = 8;
                                 io.useParity = (short)EParity.None;
                                 io.useChecksum = (short)ECheckSum.Disable;
                                 io.useStopBit = (short)EStopBit.Two;
                                 IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                 ret = Protocol.GetModuleName(io, ref pnpString);
                                 if (ret == 0 && pnpString.Length > 3)
                                 {
                                     io.module.ID = pnpString;
                                     AddIOToSearchPort(io);
                                 }
                             }

                             else if (sOption.useEven)
                             {
                                 CIO io = new CIO();
                                 io.slotLocate = -1;
                                 io.usePort = port;
                                 io.netAddress = address;
                                 io.useTimeout = sOption.useTimeout;
                                 io.useProtocol = (short)EProtocol.ModbusASCII;
                                 io.useBaudrate = b;
                                 io.useDataBit = 8;
                                 io.useParity = (short)EParity.Even;
                                 io.useChecksum = (short)ECheckSum.Disable;
                                 io.useStopBit = (short)EStopBit.One;
                                 IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                 ret = Protocol.GetModuleName(io, ref pnpString);
                                 if (ret == 0 && pnpString.Length > 3)
                                 {
                                     io.module.ID = pnpString;
                                     AddIOToSearchPort(io);
                                 }
                             }
                             else if (sOption.useOdd)
                             {
                                 CIO io = new CIO();
                                 io.slotLocate = -1;
                                 io.usePort = port;
                                 io.netAddress = address;
                                 io.useTimeout = sOption.useTimeout;
                                 io.useProtocol = (short)EProtocol.ModbusASCII;
                                 io.useBaudrate = b;
                                 io.useDataBit = 8;
                                 io.useParity = (short)EParity.Odd;
                                 io.useChecksum = (short)ECheckSum.Disable;
                                 io.useStopBit = (short)EStopBit.One;
                                 IOAPI.uart_ChangeFormat(port, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                                 ret = Protocol.GetModuleName(io, ref pnpString);
                                 if (ret == 0 && pnpString.Length > 3)
                                 {
                                     io.module.ID = pnpString;
                                     AddIOToSearchPort(io);
                                 }
                             }
                             #endregion
                         }
                         #endregion
                     }
                 }
              #endregion end of sOption setting

             }
             // Reached after the loops finish or are stopped, and also when the port was not open.
             SearchRun = false;
         }

        /// <summary>
        /// Looks up the client for this interface type and port and clears it; a missing client is
        /// ignored.
        /// </summary>
        private static void ClearIO(short interfaceType, short portIndex)
        {
            ClientInterface cp = IOAPI.GetClient(interfaceType, portIndex);
            if (cp != null)
            {
                cp.Clear();
            }
        }

        /// <summary>
        /// Completes a found module and registers it. Firmware is read, the module INI is loaded,
        /// moduleType and supportedProtocol are set, and the CIO is added to its client before
        /// EventCenter.FindIO is notified.
        /// </summary>
        private static void AddIOToSearchPort(CIO io)
        {
            string firmStr = string.Empty;
            byte module_Type = 0;
            byte protocol = 0;
            short ret = 0;
            ret = Protocol.GetFirmware(io, ref firmStr);
            // Firmware replies of two characters or fewer are ignored, leaving io.module.Firmware
            // unchanged.
            if (ret == 0 && firmStr.Length > 2)
            {
                io.module.Firmware = firmStr;
            }
            // Loaded after the firmware query; the backplane path has already loaded it once
            // before calling here.
            Document.LoadModuleINI(io.module.ID, ref io);
            // IDs beginning with "80" get moduleType 0 and all others get -1; the ID needs at
            // least two characters, or Substring throws.
            if (io.module.ID.Substring(0, 2) == "80")
            {
                io.module.moduleType = 0;
            }
            else
            {
                io.module.moduleType = -1;
            }
            
            // DCON modules report their type through GetModuleProtocol, and a failed query gives
            // supportedProtocol 0.
            if (io.useProtocol == (short)EProtocol.DCON)
            {
                //get protocol of io  
                CmdDebug cmdDebug = new CmdDebug("GetModuleProtocol");
                // protocol is filled as well, but only module_Type is stored.
                ret = Protocol.GetModuleProtocol(io, ref cmdDebug, ref protocol, ref module_Type);
                if (ret != 0)
                {
                    io.supportedProtocol = 0;
                }
                else
                {
                    io.supportedProtocol = module_Type;
                }
            }
            else
            {
                byte cParity = 0;
                byte cStopBit = 0;
                CmdDebug cmdDebug = new CmdDebug("GetCommunicationPara");
                // Modbus modules report their type through GetCommunicationPara. A failure gives
                // 0, a reported type of 0 is stored as 1, and any other type is stored as
                // reported, so a type of 3 stores 3.
                ret = Protocol.GetCommunicationPara(io, ref cmdDebug, ref cParity, ref cStopBit, ref protocol, ref module_Type);
                if (ret != 0)
                {
                    io.supportedProtocol = 0;
                }
                else if (module_Type == 0)
                {
                    io.supportedProtocol = 1;
                }
                else
                {
                    io.supportedProtocol =  module_Type;
                }
            }
            // Unlike ClearIO, there is no null check here, so GetClient must find a client for io.
            ClientInterface cp = IOAPI.GetClient(io);
            cp.Add(io);
            EventCenter.FindIO(io);
        }

        // convert to hex number
        public static string Hex(int data, int Cnt)
        {
            // Cnt 0 prints the fewest uppercase hex digits and 1 to 8 pad with leading zeros to at
            // least that width, never cutting, so Hex(255, 1) is "FF" and Hex(255, 4) is "00FF".
            // Negative data prints its 32-bit two's complement, such as "FFFFFFFF" for -1, and any
            // Cnt outside 0 to 8 returns an empty string.
            string DataStr = string.Empty;
            switch (Cnt)
            {
                case 0:
                    DataStr = string.Format("{0:X}", data);
                    break;
                case 1:
                    DataStr = string.Format("{0:X1}", data);
                    break;
                case 2:
                    DataStr = string.Format("{0:X2}", data);
                    break;
                case 3:
                    DataStr = string.Format("{0:X3}", data);
                    break;
                case 4:
                    DataStr = string.Format("{0:X4}", data);
                    break;
                case 5:
                    DataStr = string.Format("{0:X5}", data);
                    break;
                case 6:
                    DataStr = string.Format("{0:X6}", data);
                    break;
                case 7:
                    DataStr = string.Format("{0:X7}", data);
                    break;
                case 8:
                    DataStr = string.Format("{0:X8}", data);
                    break;
            }
            return DataStr;
        }

        /// <summary>
        /// Turns a firmware string into an int by reading it as hex. Without a dot the whole string
        /// is parsed, so "A1" gives 161. With a dot the minor part is padded to two digits and
        /// appended to the major part: "1.5" becomes "105", which is 0x105 = 261, and "2.10"
        /// becomes "210" = 528. Non-hex text throws FormatException.
        /// </summary>
        public static int ToFirmware(string firm)
        {
            if (firm.IndexOf(".") < 0)
            {
                return Convert.ToInt32(firm, 16);
            }
            string sPart1 = firm.Substring(0, (firm.IndexOf(".")));
            string sPart2 = firm.Substring(firm.IndexOf(".") + 1);
            if (sPart2.Length == 1)
            {
                // Padding keeps the minor part two digits wide, so "1.5" and "1.05" give the same
                // value.
                sPart2 = "0" + sPart2;
            }
            return Convert.ToInt32(sPart1 + sPart2, 16);
        }

        /// <summary>
        /// Splits value into bytes of 0 or 1, lowest bit first, for the first bitCnt bits; the
        /// array is always 32 long and the rest stays 0. For example 5 with bitCnt 4 gives 1, 0, 1,
        /// 0. A bitCnt above 32 throws IndexOutOfRangeException.
        /// </summary>
        public static byte[] ToBitArray(UInt32 value, int bitCnt)
        {
            byte[] bitArr = new byte[32];
            for (int i = 0; i < bitCnt; i++)
            {
                bitArr[i] = (byte)(((value >> i) & (0x1)));
            }
            return bitArr;
        }

        /// <summary>
        /// Reverses ToBitArray: entry i adds its value shifted left by i, so 1, 0, 1 with bitCnt 3
        /// gives 5. Entries other than 0 or 1 are added shifted too rather than rejected, and
        /// bitCnt must not exceed the array length.
        /// </summary>
        public static UInt32 BitToLong(byte[] bitArr, int bitCnt)
        {
            UInt32 value = 0;
            for (int i = 0; i < bitCnt; i++)
            {
                value += (uint)bitArr[i] << i;
            }
            return value;
        }

        /// <summary>
        /// Only ASCII digits are accepted; an empty string or any other character gives "1", and values above 255 give
        /// "255". For example, "300" gives "255", "7a" gives "1" and "007" gives "7".
        /// </summary>
        public static string GetValidAddress(string str)
        {
            bool valid = str != string.Empty;

            // Every character is checked, so a sign or a space anywhere also makes the string
            // invalid.
            foreach (char s in str)
            {
                if (s < '0' || s > '9')
                {
                    valid = false;
                }
            }
            if (!valid)
            {
                return "1";
            }
            // A digit string too long for Int32, such as eleven nines, makes Convert.ToInt32 throw
            // OverflowException instead of returning "255".
            if (Convert.ToInt32(str) > 255)
            {
                return "255";
            }
            return ((byte)(Convert.ToInt32(str) & 0xff)).ToString();
        }
    }

}
