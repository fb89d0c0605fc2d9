/*
 * Lets a user build a list of serial commands, run them over and over, and record every response.
 * Commands come from the edit fields (btnAdd), from a saved config file (btnLoad), or are
 * prefilled from a module reported by IOAPI.InterfaceContainer (lstID and UpdateFunction). They
 * are kept as LogPattern entries in the static loggerList, whose index always matches the lstCmd
 * item and the LV row name. btnStart opens every entry's port and then calls runMonitor, which
 * polls on the UI thread until runFlag is cleared. While it polls, Application.DoEvents lets Stop,
 * form closing and config events run inside the loop; results go to LV and to CSV files under
 * Logger_Report.
 */
#region System Imports
using System;
using System.IO; //for IOException
using System.IO.Ports;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
#endregion

#region Others Specific Imports
using LANNOTRA;
#endregion

namespace LANNOTRA
{
	/// <summary>
	/// Main form of the logger. It holds the command list, runs every command in a polling loop on
	/// the UI thread, and writes results to CSV files under Logger_Report, a new one each chosen
	/// interval of hours.
	/// </summary>
	public class frm_Logger : System.Windows.Forms.Form
	{
       /// <summary>
       /// CIO keeps the protocol, timeout error and line settings as short values, so the enum
       /// members are cast once here for comparisons. btnAdd stores cboProtocol indexes 0 and 1
       /// directly as the protocol, and lstCmd_SelectedIndexChanged maps DCON and RTU back to 0 and
       /// 1, so that round trip relies on these two enum values being 0 and 1.
       /// </summary>
       private const short PROTOCOL_DCON = (short)EProtocol.DCON;
       private const short PROTOCOL_RTU = (short)EProtocol.ModbusRTU;
       private const short PROTOCOL_ASCII = (short)EProtocol.ModbusASCII;
       private const short UIC_ERR_TIMEOUT = (short)EError.Timeout;

       /// <summary>
       /// Holds the LogPattern entries. Entry i is shown as lstCmd item i and, while running, as
       /// the LV row named i.ToString(), so every add or remove must change loggerList and lstCmd
       /// together at the same index.
       /// </summary>
       static ArrayList loggerList = new ArrayList();
       static System.Threading.Thread comThread;

       /// <summary>
       /// Shared CSV log for every entry that uses the default file name. runMonitor creates it
       /// only when Log To File is checked and replaces it at each rollover, so it is unset
       /// whenever file logging is off.
       /// </summary>
       static Log defaultLg;
       /// <summary>
       /// Counts full passes of runMonitor's outer loop over all entries; btnStart resets it to
       /// zero.
       /// </summary>
       static UInt32 totalLoopCnt = 0;
       static UInt32 errCnt = 0;
       /// <summary>
       /// Loop condition of runMonitor. btnStart sets it, and btnStop, frm_Logger_Closing and
       /// config event grade 2 clear it. They can run mid-loop only because the loop calls
       /// DoEvents.
       /// </summary>
       static bool runFlag = false;
        /// <summary>
        /// Stays false until frm_Logger_Load finishes, so EventCenter events raised while the form
        /// is still being built show no message box.
        /// </summary>
        static bool activated = false;
        /// <summary>
        /// Name of the last config file chosen in btnLoad. A cancelled dialog reuses it.
        /// </summary>
        static String configFile = "Cmd_Config.txt";
        /// <summary>
        /// Indexed by CIO.useBaudrate. Indexes 3 to 10 give 1200 to 115200, and indexes 0 to 2 give
        /// 0. cboBaudrate lists the rates fastest first, so index = 10 - SelectedIndex; for
        /// example, choosing 9600 (item 4) stores 6, and baud[6] is 9600.
        /// </summary>
        static int[] baud = new int[11] { 0, 0, 0, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        /// <summary>
        /// Modules shown in lstID, in the same order, so lstID.SelectedIndex indexes straight into
        /// this list. LoadClientIO rebuilds it.
        /// </summary>
        static List<CIO> portIOList;
        #region Constructor

        /// <summary>
        /// Subscribes to the EventCenter events before the controls exist. The handlers stay silent
        /// until frm_Logger_Load sets activated.
        /// </summary>
        public frm_Logger()
        {
            EventCenter.doConfigEvent += OnConfigEvent;
            EventCenter.ExceptionEvent += OnExceptionMessage;
            InitializeComponent();            
        }
        #endregion
        //Event handle
        #region Event Hanlder


        private void OnExceptionMessage(string exceptionSource, string msg)
        {
            // MessageBox.Show takes the text first and the caption second, so exceptionSource
            // becomes the message body and msg the title.
            if (activated) {
                MessageBox.Show(exceptionSource, msg);
            }
        }

        /// <summary>
        /// Grades 0, 1, 4 and any unlisted value are ignored. Grade 2 reports a missing or wrong
        /// name and shuts the form. Grade 3 reports a configuration error. Grade 5 shows a warning
        /// captioned with title. Grades 2 and 3 use message as the caption.
        /// </summary>
        private void OnConfigEvent(int grade, string title, string message)
        {
            if (activated) {
                switch (grade) {
                    case 0:
                    case 4: break;
                    case 1: break;
                    //name is wrong or not found
                    case 2:             
                            MessageBox.Show(Var.communicationConfigInfo, message);
                               // runFlag is cleared before Close so that a running runMonitor
                               // leaves its loop once control returns from its DoEvents call.
                               runFlag = false;
                              this.Close(); break;
                    //wrong config, the module cannot work properly.
                    case 3:      
                            MessageBox.Show(Var.communicationConfigError, message);
                            break;
                    //warning
                    case 5:     
                           MessageBox.Show(Var.possibleInitConfigInfo, title);
                           break;
                    default:                 
                            break;
                }
                // Processes pending window messages after a box is dismissed. This can re-enter
                // other handlers, including this one.
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Fills the port lists and sets every combo box to its first item. Those selections raise
        /// their SelectedIndexChanged handlers, so the module list and the Slot/Address label are
        /// set before activated turns on.
        /// </summary>
        private void frm_Logger_Load(object sender, EventArgs e)
        {
            //Bring client Port to face
            if (IOAPI.InterfaceContainer.Count > 0)
            {
                foreach (ClientInterface ci in IOAPI.InterfaceContainer)
                {
                    cboClientPort.Items.Add(ci._IOPort.PortName);
                }

                // Selecting the first interface raises cboClientPort_SelectedIndexChanged, which
                // loads that interface's modules into lstID.
                cboClientPort.SelectedIndex = 0;
            }

            // Serial port names as the platform reports them, for example COM1 and COM3 on
            // Windows.
            string[] portNames = SerialPort.GetPortNames();
            // On Unix, the names become the working-directory entries starting with COM, sorted as
            // strings. For example, COM1, COM10 and COM2 sort in that order, not numerically.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Mono lists device paths here; IOAPI opens "COM" + n in the working directory
                portNames = Array.ConvertAll(Directory.GetFileSystemEntries(".", "COM*"), Path.GetFileName);
                Array.Sort(portNames);
            }
            foreach (string s in portNames)
            {
                cboComport.Items.Add(s);
            }
            // Raises cboComport_SelectedIndexChanged, which picks Slot or Address[Hex] for lbAA
            // based on the selected port.
            cboComport.SelectedIndex = 0;
            cboProtocol.SelectedIndex = 0;
            cboFormat.SelectedIndex = 0;
            cboBaudrate.SelectedIndex = 0;
            cboChecksum.SelectedIndex = 0;
            cboCmpMode.SelectedIndex = 0;
            cboFileMode.SelectedIndex = 0;
            cboFileInterval.SelectedIndex = 0;
            // The designer already checks this box, so setting it again raises no
            // CheckStateChanged. For that reason the file mode box is disabled explicitly on the
            // next line, matching what ckFileName_CheckStateChanged does for a checked box.
            ckFileName.Checked = true;
            cboFileMode.Enabled = false;

            // From here on, EventCenter events show message boxes.
            activated = true;
            btnStop.Enabled = false;
        }

        /// <summary>
        /// Rebuilds lstID and portIOList together so both keep the same order. A local module
        /// (slotLocate 0 or more) is listed as Slot[n],ID unless its ID begins with 80. A remote
        /// module (slotLocate negative) is listed as Address[n],ID only when it uses DCON. All
        /// other modules are skipped.
        /// </summary>
        private void LoadClientIO(int index)
        {
            // Clearing lstID raises lstID_SelectedIndexChanged while the list is empty, which its
            // Count check ignores.
            lstID.Items.Clear();

            portIOList = new List<CIO>();
            ClientInterface common = IOAPI.InterfaceContainer[index];
            foreach (CIO io in common)
            {
                if (io.slotLocate >= 0)//local system
                {
                    if (io.module.ID.Substring(0, 2) != "80") {
                        portIOList.Add(io);
                        lstID.Items.Add("Slot[" + io.slotLocate.ToString() + "]," + io.module.ID);
                    }
                }
                else//remote,cross other protocol
                {
                    if (io.useProtocol == PROTOCOL_DCON)
                    {
                        portIOList.Add(io); 
                        lstID.Items.Add("Address[" + io.netAddress.ToString() + "]," + io.module.ID);
                    }                   
                }
            }
        }

        //Button event
        #region Button Event
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Builds one LogPattern from the edit fields and appends it to loggerList and lstCmd
            // at the same index. The shown text is parsed with Convert, so a non-numeric port,
            // slot, address, timeout or span throws before anything is added.
            LogPattern temp;
            temp = new LogPattern();
            temp.io = new CIO();
            // The port number is the text after the three letters COM, so COM3 gives 3.
            temp.io.usePort = Convert.ToInt16(cboComport.Text.Substring(3));
            // Reverses the fastest-first order of cboBaudrate into a baud index. For example,
            // 115200 (item 0) gives 10 and 1200 (item 7) gives 3.
            temp.io.useBaudrate = 10 - cboBaudrate.SelectedIndex;
            temp.io.useChecksum = (short)cboChecksum.SelectedIndex;
            
            //address or slot
            if (lbAA.Text == "Slot")
            {
                // A slot is read as a decimal number, and such an entry keeps network address 0.
                temp.io.slotLocate = Convert.ToInt16(txtAA.Text);
                temp.io.netAddress = 0;
            }
            else
            {
                temp.io.slotLocate = -1;
                // slotLocate -1 marks a remote address. The text is hex with its trailing h
                // letters removed, so 1Fh gives 31.
                temp.io.netAddress = Convert.ToInt16(txtAA.Text.TrimEnd('h'),16);
            }
            // Index 0 stores DCON and index 1 stores RTU, by value. Any higher index stores
            // ModbusASCII.
            if (cboProtocol.SelectedIndex > 1)//ASCII
                temp.io.useProtocol = PROTOCOL_ASCII;
            else
                temp.io.useProtocol = (short)cboProtocol.SelectedIndex;
            // The four format items map to 8 data bits with None/One, None/Two, Even/One and
            // Odd/One for parity and stop bits.
            if (cboFormat.SelectedIndex == 0)//8N1
            {
                temp.io.useDataBit = 8;
                temp.io.useParity = (short)EParity.None;
                temp.io.useStopBit = (short)EStopBit.One;
            }
            else if (cboFormat.SelectedIndex == 1)//8N2
            {
                temp.io.useDataBit = 8;
                temp.io.useParity = (short)EParity.None;
                temp.io.useStopBit = (short)EStopBit.Two;
            }
            else if (cboFormat.SelectedIndex == 2)//8E1
            {
                temp.io.useDataBit = 8;
                temp.io.useParity = (short)EParity.Even;
                temp.io.useStopBit = (short)EStopBit.One;
            }
            else if (cboFormat.SelectedIndex == 3)//8O1
            {
                temp.io.useDataBit = 8;
                temp.io.useParity = (short)EParity.Odd;
                temp.io.useStopBit = (short)EStopBit.One;
            }
            //timeout, timespan
            temp.io.useTimeout = Convert.ToInt16(txtTimeout.Text);
            if (Convert.ToInt16(txtSpan.Text) > temp.io.useTimeout)
            {
                temp.timespan = temp.io.useTimeout;
                txtSpan.Text = txtTimeout.Text;
            }
            else
                temp.timespan = Convert.ToInt64(txtSpan.Text);

            // Named Cmd plus the list count before the add, so the first entry is Cmd0.
            temp.cmdPtn = new CmdDebug("Cmd" + loggerList.Count.ToString());
            temp.cmdPtn.cmd = txtSendCmd.Text;
            lstCmd.Items.Add(temp.cmdPtn.cmdName + "==>" + temp.cmdPtn.cmd);

            //cmdpattern
            temp.comparedStr = txtCmpResponse.Text;
            // Item 0 (Full Match) requires the whole response to equal comparedStr. Item 1
            // (Partial Match) only requires it to contain comparedStr.
            if (cboCmpMode.SelectedIndex == 0)
                temp.compareMode = true;
            else
                temp.compareMode = false;

            // 0 is Overwrite and 1 is Append. runMonitor uses this only for entries with their own
            // file name.
            temp.saveMode = (Int16)cboFileMode.SelectedIndex;

            // Converts the interval item into hours: 1, 6, 12, 24, 48 or 72, with -1 for Endless,
            // which IsRolloverHour never rolls over.
            switch (cboFileInterval.SelectedIndex)
            {
                case 0: temp.saveInterval = 1; break;
                case 1: temp.saveInterval = 6; break;
                case 2: temp.saveInterval = 12; break;
                case 3: temp.saveInterval = 24; break;
                case 4: temp.saveInterval = 48; break;
                case 5: temp.saveInterval = 72; break;
                case 6: temp.saveInterval = -1; break;
            }

            // A default-name entry writes to the shared defaultLg. Any other entry gets its own
            // Log named fileName.csv, which runMonitor replaces with a time-stamped file on the
            // entry's first send.
            temp.ifDefaultName = ckFileName.Checked;
            if (ckFileName.Checked)
                temp.fileName = "Logger";
            else
            {
                temp.fileName = txtFileName.Text;
                temp.useLog = new Log(FileUtil.GetAppPath() + @"Logger_Report\", temp.fileName + ".csv");
            }
            loggerList.Add(temp);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            int index = lstCmd.SelectedIndex;
            // -1 means nothing is selected.
            if (index == -1)
                return;
            // Removes the same index from both lists so they stay aligned. Later entries shift
            // down one place, and their Cmd names are kept.
            loggerList.RemoveAt(index);
            lstCmd.Items.RemoveAt(index);
        }

        /// <summary>
        /// Copies the selected entry back into the edit fields, the reverse of btnAdd_Click, so an
        /// entry can be inspected or used as a template for a new Add.
        /// </summary>
        private void lstCmd_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = lstCmd.SelectedIndex;
            if (index == -1)
                return;

            LogPattern value = (LogPattern)loggerList[index];
            int find = -1;
            // Walks every item without stopping early. If more than one item matches, the last
            // match is selected. If none matches, the selection is left as it was and the check
            // after the loop reports it.
            foreach (string item in cboComport.Items)
            {
                find++;
                if ("COM" + value.io.usePort.ToString() == item)
                    cboComport.SelectedIndex = find;
            }
            if (cboComport.Text != "COM" + value.io.usePort.ToString())
                MessageBox.Show("Can not find COM" + value.io.usePort.ToString(), "Error");

            if (value.io.useProtocol == PROTOCOL_DCON)
                cboProtocol.SelectedIndex = 0;
            else if (value.io.useProtocol == PROTOCOL_RTU)
                cboProtocol.SelectedIndex = 1;
            else if (value.io.useProtocol == PROTOCOL_ASCII)
                cboProtocol.SelectedIndex = 2;
            else
                MessageBox.Show("Unknow Protocol " + value.io.useProtocol.ToString(), "Error");

            // Two stop bits always show as N,8,2, whatever the parity. Otherwise parity alone
            // picks E,8,1, O,8,1 or N,8,1.
            if (value.io.useStopBit == (short)EStopBit.Two)
            {
                cboFormat.SelectedIndex = 1;
            }
            else//1 parity,1 stopbit
            {
                if (value.io.useParity == (short)EParity.Even)
                    cboFormat.SelectedIndex = 2;
                else if (value.io.useParity == (short)EParity.Odd)
                    cboFormat.SelectedIndex = 3;
                else
                    cboFormat.SelectedIndex = 0;
            }
            cboChecksum.SelectedIndex = value.io.useChecksum;
            // The inverse of btnAdd's mapping: useBaudrate 10 selects item 0 (115200).
            cboBaudrate.SelectedIndex = 10 - value.io.useBaudrate;
            // slotLocate -1 marks a remote address, shown as two hex digits plus h so that btnAdd
            // can strip the h again. For example, 31 shows as 1Fh.
            if (value.io.slotLocate == -1)
            {
                lbAA.Text = "Address[Hex]";
                txtAA.Text = String.Format("{0:X2}h", value.io.netAddress);
            }
            else
            {
                lbAA.Text = "Slot";
                // The slot is shown in two-digit hex format.
                txtAA.Text = String.Format("{0:X2}", value.io.slotLocate);
            }
            txtTimeout.Text = value.io.useTimeout.ToString();
            txtSpan.Text = value.timespan.ToString();
            txtSendCmd.Text = value.cmdPtn.cmd;
            txtCmpResponse.Text = value.comparedStr;
            cboFileMode.SelectedIndex = value.saveMode;
            // Any value not in the list, including -1, selects Endless.
            if (value.saveInterval == 1)
                cboFileInterval.SelectedIndex = 0;
            else if (value.saveInterval == 6)
                cboFileInterval.SelectedIndex = 1;
            else if (value.saveInterval == 12)
                cboFileInterval.SelectedIndex = 2;
            else if (value.saveInterval == 24)
                cboFileInterval.SelectedIndex = 3;
            else if (value.saveInterval == 48)
                cboFileInterval.SelectedIndex = 4;
            else if (value.saveInterval == 72)
                cboFileInterval.SelectedIndex = 5;
            else
                cboFileInterval.SelectedIndex = 6;

            // Only the exact name Logger counts as the default. Changing ckFileName.Checked raises
            // ckFileName_CheckStateChanged. When it becomes checked, that handler resets the file
            // mode to Overwrite, replacing the mode set above.
            if (value.fileName == "Logger")
            {
                ckFileName.Checked = true;
                txtFileName.Enabled = false;
            }
            else
            {
                txtFileName.Text = value.fileName;
                ckFileName.Checked = false;
            }
        }

        private void ckFileName_CheckStateChanged(object sender, EventArgs e)
        {
            // A default-name entry always uses Overwrite and cannot take a name, so both fields
            // are locked. Unchecking unlocks them.
            if (ckFileName.Checked)
            {
                cboFileMode.SelectedIndex = 0;
                cboFileMode.Enabled = false;
                txtFileName.Enabled = false;
            }
            else
            {
                cboFileMode.Enabled = true;
                txtFileName.Enabled = true;
            }
        }

        /// <summary>
        /// Opens the port of every entry, in list order. If any open throws IOException, it closes
        /// the ports of all entries and returns. Otherwise it resets the counters and enters
        /// runMonitor, which does not return until runFlag is cleared.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            Int16 ret=0;
            bool error = false;

            // These boxes are locked while running because runMonitor reads them both to open
            // files and, after the loop, to decide which files to close. btnStop unlocks them.
            ckErrorOnly.Enabled = false;
            ckLogToFile.Enabled = false;

            //open the related COM
            LogPattern temp;
            foreach (object item in loggerList)
            {
                temp = (LogPattern)item;

                //try to open COM
                try
                {
                    // baud[] turns the stored index into a rate. Entries that share a port each
                    // call open again. Only IOException is caught, so any other exception leaves
                    // this handler.
                    ret = IOAPI.uart_Open(temp.io.usePort, baud[temp.io.useBaudrate],
                        (byte)temp.io.useDataBit, (byte)temp.io.useParity, (byte)temp.io.useStopBit);
                }
                catch (IOException ex)
                {
                    MessageBox.Show("Open COM Port error code =" + ret.ToString() + " ;" + ex.Message, "Error");
                    error=true;
                }
              
            }

            // One failure cancels the whole run. Every entry's port is closed, including ports
            // that opened fine.
            if (error)//some are wrong ,cancelled all
            {
                foreach (object item in loggerList)
                {
                    temp = (LogPattern)item;
                    IOAPI.uart_Close(temp.io.usePort);
                    
                }
                ckErrorOnly.Enabled = true;
                ckLogToFile.Enabled = true;
                return;
            }

            totalLoopCnt = 0;
            errCnt = 0;
            runFlag = true;
            btnStart.Enabled = false;
            btnStop.Enabled = true;
            // Rows are cleared because runMonitor adds a fresh row for each entry on its first
            // send and finds it by name afterwards.
            LV.Items.Clear();
           
            // Blocks this click handler for the whole run. The UI stays responsive only through
            // the DoEvents calls inside runMonitor.
            runMonitor();
        }

        /// <summary>
        /// Polling loop. Each command is sent when its own span has elapsed. Results update the LV
        /// row named with the command's index and, when enabled, are appended to the CSV file of
        /// the current interval.
        /// </summary>
        void runMonitor()
        {
            // Timer value taken on the first pass of a run. It seeds each entry's preTicks.
            long startSpan = 0;

            short ret = 0;
            // pos and index are passed by ref to IOAPI.doDCONCmd on every send.
            Int16 pos = 0;
            short index = 0;

            // Twelve column names, in the order in which LogContent is built for each DCON send.
            string LogHead = "Time,CmdIndex,COM,Command,Response,ComparedStr,Interval,CompareMode,Result,SendCnt,ComparedErrorCnt,TimeoutCnt";
            bool matched = false;
            bool getspan = false;

            // Receives the response text from IOAPI.doDCONCmd.
            string cmpResult = string.Empty;

            //create a folder for logger report
            String defaultLogPath = FileUtil.GetAppPath() + @"Logger_Report\";

            // Month_day_hour stamp. When this text changes in a rollover hour, the current file is
            // rolled over to a new one.
            String preFileStamp = DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + ".csv";

            // Deleting any file with the same stamp makes a restart within the same hour begin a
            // fresh shared file instead of appending to the last run.
            if (ckLogToFile.Checked)
            {
                //try to delete the same file on the same hour if exist

                String defaultName = "Logger_" + preFileStamp;
                FileUtil.DeleteFile(defaultLogPath  + defaultName);
                defaultLg = new Log(defaultLogPath, defaultName);
                defaultLg.OpenAppend(LogHead);
            }

            // Its Value is compared directly with each entry's timespan, and one timer serves
            // every entry.
            HiResTimer hrTimer = new HiResTimer();

            // Counters and fileStamp are reset for each run. The empty fileStamp makes the first
            // send of a custom-name entry create its stamped file.
            for (int i = 0; i < loggerList.Count; i++)
            {
                LogPattern temp = (LogPattern)loggerList[i];
                temp.errorCnt = 0;
                temp.sendLoopCnt = 0;
                temp.fileStamp = "";
                loggerList[i] = temp;
            }

            // Each pass visits every entry once. An entry is sent only when its span has passed
            // since its last send, so entries with different spans interleave.
            while (runFlag)
            {
                for (int i = 0; i < loggerList.Count; i++)
                {
                    ret = 0;
                    // Recomputed for each entry on each pass and compared with preFileStamp or the
                    // entry's fileStamp to detect a new hour.
                    String fileStamp = DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + ".csv";
                    // Hour, minute, second and millisecond are joined with colons, unpadded.
                    String timeStamp = DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString()
                         + ":" + DateTime.Now.Minute.ToString() + ":" + DateTime.Now.Second.ToString() + ":" + DateTime.Now.Millisecond.ToString();

                    String LogContent = string.Empty;

                    // The six texts for the LV columns: COM, command, response, compared string,
                    // span and result.
                    string[] tempstr = new string[6];
                    LogPattern temp = (LogPattern)loggerList[i];

                    // getspan is never reset within a run, so startSpan is taken once, on the
                    // first entry of the first pass.
                    if (!getspan)
                    {
                        startSpan = hrTimer.Value;
                        getspan = true;
                    }

                    //save the time
                    LogContent += timeStamp + ",";
                    LogContent += i.ToString() + ",";

                    //ignore first time
                    if (temp.sendLoopCnt == 0)
                    {
                        // Seeds preTicks as Value1 - startSpan. The check that follows then
                        // compares Value2 - Value1 + startSpan with timespan. sendLoopCnt rises
                        // only for DCON entries, so every other entry is reseeded on each pass.
                        temp.preTicks = (int)(hrTimer.Value - startSpan);
                    }

                    //check timer to send the next command since timespan
                    if ((int)(hrTimer.Value - temp.preTicks) > temp.timespan)
                    {
                        // Taken before the send, so the span is measured from the start of one
                        // send to the start of the next.
                        temp.preTicks = hrTimer.Value;
                        
                        //reset uart protocol and format

                        IOAPI.uart_ChangeBaudrate(temp.io.usePort, baud[temp.io.useBaudrate]);

                        tempstr[0] = "COM" + temp.io.usePort.ToString();
                        LogContent += tempstr[0] + ",";

                        IOAPI.uart_ChangeFormat(temp.io.usePort, (byte)temp.io.useDataBit, (byte)temp.io.useParity, (byte)temp.io.useStopBit);
                        // Only DCON entries are sent, compared, shown, logged and stored back. For
                        // other protocols the port settings above are still applied whenever the
                        // timer check passes.
                        if (temp.io.useProtocol == PROTOCOL_DCON)
                        {
                            tempstr[1] = temp.cmdPtn.cmd;
                            LogContent += tempstr[1] + ",";
                            tempstr[3] = temp.comparedStr;


                            // errType is 0 for success, 1 for a compare failure and 2 for a
                            // timeout. Log Error Only writes only nonzero rows.
                            temp.errType = 0;
                            // For a local module, Platform.ChangeToSlot selects its slot before
                            // the command is sent.
                            if (temp.io.slotLocate >= 0)//change protocol to slot for single definition
                                Platform.ChangeToSlot((Byte)temp.io.slotLocate);
                   

                            //condition of id mismatch solved
                            ret=IOAPI.doDCONCmd(temp.io,temp.cmdPtn, ref index, temp.cmdPtn.cmd, ref cmpResult, ref pos);
                            // Only the timeout code counts as no reply. Any other return value is
                            // treated as a response and compared.
                            if (ret != UIC_ERR_TIMEOUT)
                            {
                                tempstr[2] = cmpResult;
                                LogContent += tempstr[2] + ",";
                                LogContent += tempstr[3] + ",";

                                if (temp.compareMode)//match all character
                                {
                                    // Full match needs exact string equality, so an empty
                                    // comparedStr matches only an empty response.
                                    if (cmpResult == temp.comparedStr)
                                        matched = true;
                                    else
                                    {
                                        temp.errType = 1;
                                        temp.errorCnt++;
                                        matched = false;
                                    }
                                }
                                else//match some character
                                {
                                    // Partial match needs comparedStr to occur anywhere in the
                                    // response. An empty comparedStr is found at index 0, so it
                                    // always matches.
                                    if (cmpResult.IndexOf(temp.comparedStr) >= 0)
                                        matched = true;
                                    else
                                    {
                                        temp.errType = 1;
                                        temp.errorCnt++;
                                        matched = false;
                                    }
                                }

                            }
                            else
                            {
                                // A timeout raises timeoutCnt only, not errorCnt, and is logged
                                // with the fixed text Timeout Error in the response column.
                                temp.errType = 2;
                                temp.timeoutCnt++;
                                // error code
                                tempstr[2] = "Timeout Error";
                                LogContent += "Timeout Error" + ",";

                                LogContent += tempstr[3] + ",";
                                matched = false;
                            }

                            tempstr[4] = temp.timespan.ToString();
                            LogContent += tempstr[4] + ",";

                            if (temp.compareMode)
                                LogContent += "Full Match" + ",";
                            else
                                LogContent += "Partial Match" + ",";
                            tempstr[5] = matched.ToString();

                            LogContent += tempstr[5] + ",";

                            //first time insert the items ,following times update the items
                            #region Repaint List Items
                            if (temp.sendLoopCnt == 0)
                            {
                                ListViewItem lv = new System.Windows.Forms.ListViewItem();
                                lv.Text = tempstr[0];
                                // the row is found by the command's index, since commands other
                                // than DCON get none
                                lv.Name = i.ToString();
                                LV.Items.Add(lv);

                                System.Windows.Forms.ListViewItem.ListViewSubItem sd = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                                sd.Text = tempstr[1];
                                lv.SubItems.Add(sd);

                                sd = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                                sd.Text = tempstr[2];
                                lv.SubItems.Add(sd);

                                sd = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                                sd.Text = tempstr[3];
                                lv.SubItems.Add(sd);

                                sd = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                                sd.Text = tempstr[4];
                                lv.SubItems.Add(sd);

                                sd = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                                sd.Text = tempstr[5];
                                lv.SubItems.Add(sd);

                                sd = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                                sd.Text = temp.sendLoopCnt.ToString();
                                lv.SubItems.Add(sd);
                                LogContent += temp.sendLoopCnt.ToString() + ",";

                                sd = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                                sd.Text = temp.errorCnt.ToString();
                                lv.SubItems.Add(sd);
                                LogContent += temp.errorCnt.ToString() + ",";

                                sd = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                                sd.Text = temp.timeoutCnt.ToString();
                                lv.SubItems.Add(sd);
                                LogContent += temp.timeoutCnt.ToString() + ",";

                                if (ckLogToFile.Checked)
                                {
                                    if (!temp.ifDefaultName)
                                    {
                                        // On the first send, a custom-name entry opens fileName
                                        // plus the stamp, for example Data3_5_9.csv for the name
                                        // Data. Overwrite deletes any existing file of that name
                                        // first, and Append adds a new header to the end of it.
                                        temp.fileStamp = fileStamp;
                                        if (temp.saveMode == 0)
                                            FileUtil.DeleteFile(defaultLogPath + temp.fileName + temp.fileStamp);
                                        temp.useLog = new Log(defaultLogPath, temp.fileName + temp.fileStamp);
                                        temp.useLog.OpenAppend(LogHead);
                                    }
                                }
                            }
                            else
                            {
                                // Later sends update only Response, Span, Result and the three
                                // counts. COM, Command and Compared String keep their first
                                // values.
                                ListViewItem row = LV.Items[i.ToString()];
                                row.SubItems[2].Text = tempstr[2];
                                row.SubItems[4].Text = tempstr[4];
                                row.SubItems[5].Text = tempstr[5];

                                row.SubItems[6].Text = temp.sendLoopCnt.ToString();
                                LogContent += temp.sendLoopCnt.ToString() + ",";

                                row.SubItems[7].Text = temp.errorCnt.ToString();
                                LogContent += temp.errorCnt.ToString() + ",";

                                row.SubItems[8].Text = temp.timeoutCnt.ToString();
                                LogContent += temp.timeoutCnt.ToString() + ",";
                            }
                            #endregion

                            //END first time insert the items ,following times update the items

                            if (ckLogToFile.Checked)
                            {
                                if (temp.ifDefaultName)//same file
                                {
                                    // Rollover each saveInterval hours (never for Endless): at such
                                    // an hour the shared file is closed and a new Logger_<stamp>
                                    // file is opened with the header.
                                    if (preFileStamp != fileStamp && IsRolloverHour(temp.saveInterval))
                                    {
                                        //prevent over the interval
                                        defaultLg.CloseAppend();
                                        // preFileStamp is shared by every default-name entry, so
                                        // the first such entry that reaches a rollover hour moves
                                        // all of them to the new file. If the hour changes when no
                                        // rollover is due, preFileStamp keeps its old value and
                                        // the check repeats on each pass. Unlike at start, an
                                        // existing file with the new name is appended to rather
                                        // than deleted.
                                        defaultLg = new Log(defaultLogPath, "Logger_" + fileStamp);
                                        defaultLg.OpenAppend(LogHead);
                                        preFileStamp = fileStamp;
                                    }

                                    // With Log Error Only checked, rows with errType 0 are left
                                    // out of the file but still update LV.
                                    if (ckErrorOnly.Checked)
                                    {
                                        if (temp.errType != 0)
                                            defaultLg.Append(LogContent, true);
                                    }
                                    else
                                    {
                                        defaultLg.Append(LogContent, true);
                                    }
                                }
                                else//separate file
                                {
                                    // Same rollover for a command that writes to its own file.
                                    if (temp.fileStamp != fileStamp && IsRolloverHour(temp.saveInterval))
                                    {
                                        // Set only when the file is replaced, so the hour change
                                        // keeps being checked on each pass until a rollover hour
                                        // comes.
                                        temp.fileStamp = fileStamp;
                                        //prevent over the interval
                                        temp.useLog.CloseAppend();
                                        temp.useLog = new Log(defaultLogPath, temp.fileName + temp.fileStamp);
                                        temp.useLog.OpenAppend(LogHead);
                                    }

                                    if (ckErrorOnly.Checked)
                                    {
                                        if (temp.errType != 0)
                                            temp.useLog.Append(LogContent, true);
                                    }
                                    else
                                    {
                                        temp.useLog.Append(LogContent, true);
                                    }
                                }


                            }

                            // Storing temp back keeps the new counters, errType and preTicks for
                            // the next pass. If LogPattern is a value type, temp is a copy and its
                            // changes would otherwise be lost.
                            temp.sendLoopCnt++;
                            loggerList[i] = temp;

                        }
                    }

                    // Runs after every entry, whether or not it sent. This is where Stop, form
                    // closing and config events run and clear runFlag.
                    System.Windows.Forms.Application.DoEvents();
                }
                totalLoopCnt++;
            }

            if (ckLogToFile.Checked)//close File
            {

                // After a one-second pause, closes every per-entry file and then the shared file.
                // This is reached only after runFlag is cleared and the current pass ends.
                System.Threading.Thread.Sleep(1000);
                for (int i = 0; i < loggerList.Count; i++)
                {
                    LogPattern temp = (LogPattern)loggerList[i];
                    if (!temp.ifDefaultName)
                        temp.useLog.CloseAppend();
                }
                defaultLg.CloseAppend();
            }

        }

        /// <summary>
        /// True in an hour at which a file of saveInterval hours rolls over: every hour for 1, from
        /// midnight on every 6, 12, 24, 48 or 72 hours, never for -1 (Endless).
        /// </summary>
        private static bool IsRolloverHour(short saveInterval)
        {
            // Whole hours since DateTime's zero point, modulo the interval. With 6, the true hours
            // are 0, 6, 12 and 18 of each day, because 24 is a multiple of 6. For 48 and 72 the
            // day depends on the day count. A nonpositive interval returns false before dividing.
            return saveInterval > 0 && DateTime.Now.Ticks / TimeSpan.TicksPerHour % saveInterval == 0;
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // Only signals the loop to stop. runMonitor closes its files once control returns from
            // DoEvents, and the ports stay open until the form closes.
            runFlag = false;
            ckErrorOnly.Enabled = true;
            ckLogToFile.Enabled = true;
            btnStart.Enabled = true;
            btnStop.Enabled = false;
        }


        private void frm_Logger_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops a running loop and closes the port of every entry, once per entry even when
            // entries share a port.
            runFlag = false;
            foreach (LogPattern temp in loggerList)
            {
                IOAPI.uart_Close(temp.io.usePort);
            }
        }

        /// <summary>
        /// Writes one line per loggerList entry under a header with sixteen columns, in the field
        /// order btnLoad_Click reads. The protocol, rate, format, compare mode and save mode are
        /// written as text, and the address in hex.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            String strPath = string.Empty;

            strPath = FileUtil.GetAppPath() + @"Cmd_Config\";
            FileUtil.MKDir(strPath);

            SaveFileDialog svDlg = new SaveFileDialog();
            svDlg.InitialDirectory = strPath;

            string strHeader = "COM,Protocol,Baudrate,DataFormat,Checksum,Address,Slot,Timeout(ms),Timespan(ms),SendCmd,ComparedStr,ComparedMode,UseDefaultName,FileName,SaveMode,SaveInterval(hr)";

            if (svDlg.ShowDialog() == DialogResult.OK)
            {
                string strFullPath = svDlg.FileName;
                // The chosen path is split at backslashes into a folder with a trailing backslash
                // and a file name, as Log takes them.
                string[] strSubName = strFullPath.Split('\\');
                string fileName = strSubName[strSubName.Length - 1];
                strPath = "";
                for (int i = 0; i < strSubName.Length - 1; i++)
                    strPath = strPath + strSubName[i] + "\\";

                List<string> content = new List<string>();

                for (int i = 0; i < loggerList.Count; i++)
                {
                    LogPattern temp = (LogPattern)loggerList[i];
                    String contLine = string.Empty;

                    contLine += "COM" + temp.io.usePort.ToString() + ",";
                    if (temp.io.useProtocol == PROTOCOL_DCON)
                        contLine += "DCON,";
                    else if (temp.io.useProtocol == PROTOCOL_RTU)
                        contLine += "RTU,";
                    else if (temp.io.useProtocol == PROTOCOL_ASCII)
                        contLine += "ASCII,";

                    contLine += baud[temp.io.useBaudrate].ToString() + ",";
                    // Two stop bits are saved as N82 whatever the parity. Otherwise parity picks
                    // E81, O81 or N81, the codes btnLoad_Click recognizes.
                    if (temp.io.useStopBit == (short)EStopBit.Two)
                        contLine += "N82,";
                    else if (temp.io.useParity == (short)EParity.Even)
                        contLine += "E81,";
                    else if (temp.io.useParity == (short)EParity.Odd)
                        contLine += "O81,";
                    else
                        contLine += "N81,";
                    contLine += temp.io.useChecksum.ToString() + ",";
                    // Hex without padding, for example 31 gives 1F, which btnLoad_Click reads back
                    // with base 16.
                    contLine += temp.io.netAddress.ToString("X") + ",";
                    contLine += temp.io.slotLocate.ToString() + ",";
                    contLine += temp.io.useTimeout.ToString() + ",";
                    contLine += temp.timespan.ToString() + ",";
                    contLine += temp.cmdPtn.cmd + ",";
                    contLine += temp.comparedStr + ",";
                    if (temp.compareMode)
                        contLine += "Full Match,";
                    else
                        contLine += "Partial Match,";
                    // bool.ToString gives True or False, which Convert.ToBoolean in btnLoad_Click
                    // accepts.
                    contLine += temp.ifDefaultName.ToString() + ",";
                    contLine += temp.fileName.ToString() + ",";
                    if (temp.saveMode == 0)
                        contLine += "Overwrite,";
                    else
                        contLine += "Append,";
                    contLine += temp.saveInterval.ToString() + ",";
                    content.Add(contLine);
                }

                // Opened in overwrite mode, so saving to an existing file replaces its contents.
                Log lg = new Log(strPath, fileName);
                lg.OpenOverwrite(strHeader);
                lg.Overwrite(content);
            }
        }

        /// <summary>
        /// Both lists are cleared before the dialog opens, so cancelling leaves them empty. With no
        /// selection, configFile keeps its last value and the default folder is read.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            loggerList = new ArrayList();
            lstCmd.Items.Clear();

            OpenFileDialog opDlg = new OpenFileDialog();
            opDlg.InitialDirectory = FileUtil.GetAppPath() + @"Cmd_Config\";
            String strPath = FileUtil.GetAppPath() + @"Cmd_Config\";
            FileUtil.MKDir(strPath);

            if (opDlg.ShowDialog() == DialogResult.OK)
            {
                string strFullPath = opDlg.FileName;
                string[] strSubName = strFullPath.Split('\\');
                configFile = strSubName[strSubName.Length - 1];
                strPath = "";
                for (int i = 0; i < strSubName.Length - 1; i++)
                    strPath = strPath + strSubName[i] + "\\";
            }

            Log lg = new Log(strPath, configFile);
            // The first element is taken as the header and skipped, so at least two lines are
            // needed before any entry is built.
            List<string> lines=lg.ReadAll(-1, ',', 0, true);
            int cnt = 0;
            if (lines.Count > 1)
            {
                foreach (string item in lines)
                {
                    if (cnt > 0)
                    {
                        // Fields are split on every comma, so a save and load round trip keeps its
                        // columns only when the command and compared string contain no commas.
                        string[] subs = item.Split(',');
                        LogPattern temp = new LogPattern();
                        temp.io = new CIO();

                        // Strips the three letters COM, so COM3 gives port 3.
                        temp.io.usePort = Convert.ToInt16(subs[0].Substring(3));
                        if (subs[1] == "DCON")
                            temp.io.useProtocol = PROTOCOL_DCON;
                        else if (subs[1] == "RTU")
                            temp.io.useProtocol = PROTOCOL_RTU;
                        else if (subs[1] == "ASCII")
                            temp.io.useProtocol = PROTOCOL_ASCII;

                        // Any rate not listed falls back to 9600.
                        if (subs[2] == "115200")
                            temp.io.useBaudrate = (int)EBaudrate.B115200;
                        else if (subs[2] == "57600")
                            temp.io.useBaudrate = (int)EBaudrate.B57600;
                        else if (subs[2] == "38400")
                            temp.io.useBaudrate = (int)EBaudrate.B38400;
                        else if (subs[2] == "19200")
                            temp.io.useBaudrate = (int)EBaudrate.B19200;
                        else if (subs[2] == "9600")
                            temp.io.useBaudrate = (int)EBaudrate.B9600;
                        else if (subs[2] == "4800")
                            temp.io.useBaudrate = (int)EBaudrate.B4800;
                        else if (subs[2] == "2400")
                            temp.io.useBaudrate = (int)EBaudrate.B2400;
                        else if (subs[2] == "1200")
                            temp.io.useBaudrate = (int)EBaudrate.B1200;
                        else
                            temp.io.useBaudrate = (int)EBaudrate.B9600;


                        // Data bits are always 8. An unknown format code falls back to no parity
                        // and one stop bit.
                        temp.io.useDataBit = 8;
                        if (subs[3]=="N81")//8N1
                        {
                            temp.io.useParity = (short)EParity.None;
                            temp.io.useStopBit = (short)EStopBit.One;
                        }
                        else if (subs[3]=="N82")//8N2
                        {
                            temp.io.useParity = (short)EParity.None;
                            temp.io.useStopBit = (short)EStopBit.Two;
                        }
                        else if (subs[3]=="E81")//8E1
                        {
                            temp.io.useParity = (short)EParity.Even;
                            temp.io.useStopBit = (short)EStopBit.One;
                        }
                        else if (subs[3] == "O81")//8O1
                        {
                            temp.io.useParity = (short)EParity.Odd;
                            temp.io.useStopBit = (short)EStopBit.One;
                        }
                        else
                        {
                            temp.io.useParity = (short)EParity.None;
                            temp.io.useStopBit = (short)EStopBit.One;
                        }

                        temp.io.useChecksum = Convert.ToInt16(subs[4]);
                        // The address column is read as hex, matching btnSave_Click. The slot
                        // column is read as decimal.
                        temp.io.netAddress = Convert.ToInt16(subs[5], 16);
                        temp.io.slotLocate = Convert.ToInt16(subs[6]);
                        temp.io.useTimeout = Convert.ToInt16(subs[7]);
                        temp.timespan = Convert.ToInt32(subs[8]);

                        // Entries are renamed Cmd0, Cmd1 and so on in file order, whatever names
                        // they had when saved.
                        temp.cmdPtn = new CmdDebug("Cmd" + (cnt - 1).ToString());
                        temp.cmdPtn.cmd = subs[9];
                        lstCmd.Items.Add(temp.cmdPtn.cmdName + "==>" + temp.cmdPtn.cmd);

                        temp.comparedStr = subs[10];
                        if (subs[11] == "Full Match")
                            temp.compareMode = true;
                        else
                            temp.compareMode = false;

                        temp.ifDefaultName =Convert.ToBoolean(subs[12]);

                        temp.fileName = subs[13];
                        if (!temp.ifDefaultName)
                            temp.useLog = new Log(FileUtil.GetAppPath() + @"Logger_Report\", temp.fileName + ".csv");

                        // Any text other than Overwrite loads as Append.
                        if (subs[14] == "Overwrite")
                            temp.saveMode = 0;
                        else
                            temp.saveMode = 1;

                        temp.saveInterval = Convert.ToInt16(subs[15]);

                        loggerList.Add(temp);
                    }
                    cnt++;
                }
                // Selecting the first command raises lstCmd_SelectedIndexChanged, which fills the
                // edit fields from it.
                lstCmd.SelectedIndex = 0;
            }
        }

        #endregion

        private void cboClientPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the reload when no interface is registered.
            if (IOAPI.InterfaceContainer.Count > 0)
            {
                LoadClientIO(cboClientPort.SelectedIndex);
            }
        }

        private void lstID_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards the moment when LoadClientIO clears the list and this event fires with no
            // items.
            if (lstID.Items.Count > 0)
            {
                CIO io = portIOList[lstID.SelectedIndex];

                UpdateFunction(io);
            }


        }

        /// <summary>
        /// Prefills the edit fields from a module's own settings and proposes a query command and
        /// the reply expected for a healthy module. Fields that the module does not set keep their
        /// current values.
        /// </summary>
        private void UpdateFunction(CIO io)
        {

            int index = 0;

            // Compares port numbers, not text, and stops at the first match. Every item must be
            // COM followed by digits, or Convert.ToInt16 throws.
            foreach (string com in this.cboComport.Items)
            {
                if (Convert.ToInt16(com.Substring(3)) == io.usePort)
                {
                    cboComport.SelectedIndex = index;
                    break;
                }
                index++;
            }

            if (io.useProtocol == PROTOCOL_DCON)
                cboProtocol.SelectedIndex = 0;
            else if (io.useProtocol == PROTOCOL_RTU)
                cboProtocol.SelectedIndex = 1;
            else if (io.useProtocol == PROTOCOL_ASCII)
                cboProtocol.SelectedIndex = 2;
            else
                MessageBox.Show("Unknow Protocol " + io.useProtocol.ToString(), "Error");

            if (io.useStopBit == (short)EStopBit.Two)
            {
                cboFormat.SelectedIndex = 1;
            }
            else//1 parity,1 stopbit
            {
                if (io.useParity == (short)EParity.Even)
                    cboFormat.SelectedIndex = 2;
                else if (io.useParity == (short)EParity.Odd)
                    cboFormat.SelectedIndex = 3;
                else
                    cboFormat.SelectedIndex = 0;
            }

            // Any protocol whose value is above DCON disables the checksum box and leaves its
            // selection unchanged.
            if (io.useProtocol > PROTOCOL_DCON)
            {
                cboChecksum.Enabled = false;
                //checksum check default is disabled
            }
            else
            {
                cboChecksum.Enabled = true;
                cboChecksum.SelectedIndex = io.useChecksum;
            }

            // The inverse of the baud index: useBaudrate 6 selects item 4 (9600).
            this.cboBaudrate.SelectedIndex = 10 - io.useBaudrate;
            this.txtTimeout.Text = io.useTimeout.ToString();

            // Two hex digits, so address 1 gives 01, used in both the command and the expected
            // reply.
            string addr = string.Format("{0:X2}", io.netAddress);
            if (io.slotLocate == -1)
            {
                lbAA.Text = "Address[Hex]";
                txtAA.Text = String.Format("{0:X2}h", io.netAddress);
            }
            else
            {
                lbAA.Text = "Slot";
                txtAA.Text = String.Format("{0:X2}", io.slotLocate);
            }

            // For address 1, DCON proposes $01M, and both Modbus modes propose 01 46 00.
            if (io.useProtocol == PROTOCOL_DCON)
                txtSendCmd.Text = "$" + addr + "M";
            else if (io.useProtocol == PROTOCOL_RTU)
                txtSendCmd.Text = addr + " 46 00";
            else if (io.useProtocol == PROTOCOL_ASCII)
                txtSendCmd.Text = addr + " 46 00";

            if (io.useProtocol == PROTOCOL_DCON)
            {
                // The expected DCON reply is an exclamation mark, the address and the module ID.
                // With checksum enabled, the low byte of the sum of its ASCII bytes is appended as
                // two hex digits.
                string expectedReply = "!" + addr + io.module.ID;

                byte[] data = IOAPI.Str2AscArr(expectedReply);
                if (io.useChecksum == (short)ECheckSum.Enable)
                {
                    byte sum = 0;
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Byte addition wraps modulo 256 in the default unchecked context. For
                        // example, !01A sums to 0x21+0x30+0x31+0x41 = 0xC3, giving !01AC3.
                        sum += data[i];
                    }
                    sum &= 0xff;
                    txtCmpResponse.Text = String.Format("{0}{1:X2}", expectedReply, sum);
                }
                else
                {
                    txtCmpResponse.Text = String.Format("{0}", expectedReply);
                }
            }
        }

        /// <summary>
        /// Chooses whether txtAA holds a slot or an address. On WinNT the port COM0, and on WinCE
        /// the port COM1, selects Slot; every other port selects Address[Hex]. On other platforms
        /// comUsed stays 0.
        /// </summary>
        private void cboComport_SelectedIndexChanged(object sender, EventArgs e)
        {
            Int16 comUsed = 0;
            if (Utility.OSPlatform == Platforms.enmWinNT)
                comUsed = 0;
            else if (Utility.OSPlatform == Platforms.enmWinCE || Utility.OSPlatform == Platforms.enmWinCE5)
                comUsed = 1;

            if (cboComport.Text == "COM" + comUsed.ToString())
                lbAA.Text = "Slot";
            else
                lbAA.Text = "Address[Hex]";
        }
        #endregion

        #region Windows Form Designer generated code

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.CheckBox ckLogToFile;
        private System.Windows.Forms.CheckBox ckErrorOnly;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnStart;
        /// <summary>
        /// Rows are keyed by command index in the Name property. Sub-item indexes 0 to 8 follow the
        /// nine columns added in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.ListView LV;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        /// <summary>
        /// Mirrors loggerList item for item, showing name==&gt;command.
        /// </summary>
        private System.Windows.Forms.ListBox lstCmd;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.OpenFileDialog opDlg;
        private System.Windows.Forms.SaveFileDialog svDlg;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cboCmpMode;
        private System.Windows.Forms.Label lbFileInterval;
        /// <summary>
        /// Item order sets the index mapping in btnAdd_Click and lstCmd_SelectedIndexChanged: 1, 6,
        /// 12, 24, 48, 72 hours, then Endless.
        /// </summary>
        private System.Windows.Forms.ComboBox cboFileInterval;
        private System.Windows.Forms.CheckBox ckFileName;
        private System.Windows.Forms.TextBox txtFileName;
        private System.Windows.Forms.Label lbFileMode;
        private System.Windows.Forms.ComboBox cboFileMode;
        private System.Windows.Forms.Label lbCmp;
        private System.Windows.Forms.Label lbSendCmd;
        private System.Windows.Forms.Label lbTimeout;
        private System.Windows.Forms.TextBox txtTimeout;
        private System.Windows.Forms.Label lbSpan;
        private System.Windows.Forms.Label lbFormat;
        private System.Windows.Forms.Label lbChecksum;
        private System.Windows.Forms.Label lbBaudrate;
        private System.Windows.Forms.Label lbProtocol;
        private System.Windows.Forms.Label lbComport;
        private System.Windows.Forms.TextBox txtCmpResponse;
        private System.Windows.Forms.TextBox txtSendCmd;
        private System.Windows.Forms.TextBox txtSpan;
        private System.Windows.Forms.ComboBox cboChecksum;
        private System.Windows.Forms.ComboBox cboFormat;
        /// <summary>
        /// Listed fastest first, which is why the code stores 10 - SelectedIndex as the baud index.
        /// </summary>
        private System.Windows.Forms.ComboBox cboBaudrate;
        private System.Windows.Forms.ComboBox cboProtocol;
        private System.Windows.Forms.ComboBox cboComport;
        private System.Windows.Forms.ComboBox cboClientPort;
        private System.Windows.Forms.Label lbSelectCom;
        /// <summary>
        /// Mirrors portIOList item for item.
        /// </summary>
        private System.Windows.Forms.ListBox lstID;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        /// <summary>
        /// Its text, Slot or Address[Hex], decides how btnAdd_Click parses txtAA.
        /// </summary>
        private System.Windows.Forms.Label lbAA;
        private System.Windows.Forms.TextBox txtAA;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the designer components container, if any, before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls on the Edit Command and Data Logger tabs and wires the
        /// event handlers. The combo box item orders here fix the index mappings used by the
        /// handlers; cboProtocol holds only DCON, and timeout 200 and span 100 are the starting
        /// values.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.cboCmpMode = new System.Windows.Forms.ComboBox();
            this.lbFileInterval = new System.Windows.Forms.Label();
            this.cboFileInterval = new System.Windows.Forms.ComboBox();
            this.ckFileName = new System.Windows.Forms.CheckBox();
            this.txtFileName = new System.Windows.Forms.TextBox();
            this.lbFileMode = new System.Windows.Forms.Label();
            this.cboFileMode = new System.Windows.Forms.ComboBox();
            this.lbCmp = new System.Windows.Forms.Label();
            this.lbSendCmd = new System.Windows.Forms.Label();
            this.lbTimeout = new System.Windows.Forms.Label();
            this.txtTimeout = new System.Windows.Forms.TextBox();
            this.lbSpan = new System.Windows.Forms.Label();
            this.lbFormat = new System.Windows.Forms.Label();
            this.lbChecksum = new System.Windows.Forms.Label();
            this.lbBaudrate = new System.Windows.Forms.Label();
            this.lbProtocol = new System.Windows.Forms.Label();
            this.lbComport = new System.Windows.Forms.Label();
            this.txtCmpResponse = new System.Windows.Forms.TextBox();
            this.txtSendCmd = new System.Windows.Forms.TextBox();
            this.txtSpan = new System.Windows.Forms.TextBox();
            this.cboChecksum = new System.Windows.Forms.ComboBox();
            this.cboFormat = new System.Windows.Forms.ComboBox();
            this.cboBaudrate = new System.Windows.Forms.ComboBox();
            this.cboProtocol = new System.Windows.Forms.ComboBox();
            this.cboComport = new System.Windows.Forms.ComboBox();
            this.cboClientPort = new System.Windows.Forms.ComboBox();
            this.lbSelectCom = new System.Windows.Forms.Label();
            this.lstID = new System.Windows.Forms.ListBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lstCmd = new System.Windows.Forms.ListBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.ckLogToFile = new System.Windows.Forms.CheckBox();
            this.ckErrorOnly = new System.Windows.Forms.CheckBox();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.LV = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.opDlg = new System.Windows.Forms.OpenFileDialog();
            this.svDlg = new System.Windows.Forms.SaveFileDialog();
            this.lbAA = new System.Windows.Forms.Label();
            this.txtAA = new System.Windows.Forms.TextBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(3, 7);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(736, 434);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.lbAA);
            this.tabPage1.Controls.Add(this.txtAA);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.cboCmpMode);
            this.tabPage1.Controls.Add(this.lbFileInterval);
            this.tabPage1.Controls.Add(this.cboFileInterval);
            this.tabPage1.Controls.Add(this.ckFileName);
            this.tabPage1.Controls.Add(this.txtFileName);
            this.tabPage1.Controls.Add(this.lbFileMode);
            this.tabPage1.Controls.Add(this.cboFileMode);
            this.tabPage1.Controls.Add(this.lbCmp);
            this.tabPage1.Controls.Add(this.lbSendCmd);
            this.tabPage1.Controls.Add(this.lbTimeout);
            this.tabPage1.Controls.Add(this.txtTimeout);
            this.tabPage1.Controls.Add(this.lbSpan);
            this.tabPage1.Controls.Add(this.lbFormat);
            this.tabPage1.Controls.Add(this.lbChecksum);
            this.tabPage1.Controls.Add(this.lbBaudrate);
            this.tabPage1.Controls.Add(this.lbProtocol);
            this.tabPage1.Controls.Add(this.lbComport);
            this.tabPage1.Controls.Add(this.txtCmpResponse);
            this.tabPage1.Controls.Add(this.txtSendCmd);
            this.tabPage1.Controls.Add(this.txtSpan);
            this.tabPage1.Controls.Add(this.cboChecksum);
            this.tabPage1.Controls.Add(this.cboFormat);
            this.tabPage1.Controls.Add(this.cboBaudrate);
            this.tabPage1.Controls.Add(this.cboProtocol);
            this.tabPage1.Controls.Add(this.cboComport);
            this.tabPage1.Controls.Add(this.cboClientPort);
            this.tabPage1.Controls.Add(this.lbSelectCom);
            this.tabPage1.Controls.Add(this.lstID);
            this.tabPage1.Controls.Add(this.btnSave);
            this.tabPage1.Controls.Add(this.btnLoad);
            this.tabPage1.Controls.Add(this.btnRemove);
            this.tabPage1.Controls.Add(this.btnAdd);
            this.tabPage1.Controls.Add(this.lstCmd);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(728, 405);
            this.tabPage1.Text = "Edit Command";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(127, 270);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(117, 20);
            this.label3.Text = "Compare Mode";
            // 
            // cboCmpMode
            // 
            this.cboCmpMode.Items.Add("Full Match");
            this.cboCmpMode.Items.Add("Partial Match");
            this.cboCmpMode.Location = new System.Drawing.Point(262, 267);
            this.cboCmpMode.Name = "cboCmpMode";
            this.cboCmpMode.Size = new System.Drawing.Size(109, 23);
            this.cboCmpMode.TabIndex = 126;
            // 
            // lbFileInterval
            // 
            this.lbFileInterval.Location = new System.Drawing.Point(127, 351);
            this.lbFileInterval.Name = "lbFileInterval";
            this.lbFileInterval.Size = new System.Drawing.Size(129, 20);
            this.lbFileInterval.Text = "Change File Interval";
            // 
            // cboFileInterval
            // 
            this.cboFileInterval.Items.Add("1 Hr");
            this.cboFileInterval.Items.Add("6 Hr");
            this.cboFileInterval.Items.Add("12 Hr");
            this.cboFileInterval.Items.Add("24 Hr");
            this.cboFileInterval.Items.Add("48 Hr");
            this.cboFileInterval.Items.Add("72 Hr");
            this.cboFileInterval.Items.Add("Endless");
            this.cboFileInterval.Location = new System.Drawing.Point(262, 348);
            this.cboFileInterval.Name = "cboFileInterval";
            this.cboFileInterval.Size = new System.Drawing.Size(109, 23);
            this.cboFileInterval.TabIndex = 125;
            // 
            // ckFileName
            // 
            this.ckFileName.Checked = true;
            this.ckFileName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckFileName.Location = new System.Drawing.Point(119, 296);
            this.ckFileName.Name = "ckFileName";
            this.ckFileName.Size = new System.Drawing.Size(139, 17);
            this.ckFileName.TabIndex = 124;
            this.ckFileName.Text = "Use Default Name";
            this.ckFileName.CheckStateChanged += new System.EventHandler(this.ckFileName_CheckStateChanged);
            // 
            // txtFileName
            // 
            this.txtFileName.Location = new System.Drawing.Point(262, 295);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Size = new System.Drawing.Size(299, 23);
            this.txtFileName.TabIndex = 123;
            this.txtFileName.Text = " Default file name (Logger_mm_dd_hh.csv style)";
            // 
            // lbFileMode
            // 
            this.lbFileMode.Location = new System.Drawing.Point(127, 324);
            this.lbFileMode.Name = "lbFileMode";
            this.lbFileMode.Size = new System.Drawing.Size(117, 20);
            this.lbFileMode.Text = "Saved File Mode";
            // 
            // cboFileMode
            // 
            this.cboFileMode.Items.Add("Overwrite");
            this.cboFileMode.Items.Add("Append");
            this.cboFileMode.Location = new System.Drawing.Point(262, 321);
            this.cboFileMode.Name = "cboFileMode";
            this.cboFileMode.Size = new System.Drawing.Size(109, 23);
            this.cboFileMode.TabIndex = 122;
            // 
            // lbCmp
            // 
            this.lbCmp.Location = new System.Drawing.Point(127, 242);
            this.lbCmp.Name = "lbCmp";
            this.lbCmp.Size = new System.Drawing.Size(131, 23);
            this.lbCmp.Text = "Compared Response";
            // 
            // lbSendCmd
            // 
            this.lbSendCmd.Location = new System.Drawing.Point(127, 217);
            this.lbSendCmd.Name = "lbSendCmd";
            this.lbSendCmd.Size = new System.Drawing.Size(107, 23);
            this.lbSendCmd.Text = "Send Command";
            // 
            // lbTimeout
            // 
            this.lbTimeout.Location = new System.Drawing.Point(127, 164);
            this.lbTimeout.Name = "lbTimeout";
            this.lbTimeout.Size = new System.Drawing.Size(90, 23);
            this.lbTimeout.Text = "Timeout (ms)";
            // 
            // txtTimeout
            // 
            this.txtTimeout.Location = new System.Drawing.Point(262, 164);
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.Size = new System.Drawing.Size(109, 23);
            this.txtTimeout.TabIndex = 121;
            this.txtTimeout.Text = "200";
            // 
            // lbSpan
            // 
            this.lbSpan.Location = new System.Drawing.Point(127, 190);
            this.lbSpan.Name = "lbSpan";
            this.lbSpan.Size = new System.Drawing.Size(107, 23);
            this.lbSpan.Text = "Time Span (ms)";
            // 
            // lbFormat
            // 
            this.lbFormat.Location = new System.Drawing.Point(127, 87);
            this.lbFormat.Name = "lbFormat";
            this.lbFormat.Size = new System.Drawing.Size(90, 23);
            this.lbFormat.Text = "Data Format";
            // 
            // lbChecksum
            // 
            this.lbChecksum.Location = new System.Drawing.Point(127, 113);
            this.lbChecksum.Name = "lbChecksum";
            this.lbChecksum.Size = new System.Drawing.Size(90, 23);
            this.lbChecksum.Text = "Checksum";
            // 
            // lbBaudrate
            // 
            this.lbBaudrate.Location = new System.Drawing.Point(127, 61);
            this.lbBaudrate.Name = "lbBaudrate";
            this.lbBaudrate.Size = new System.Drawing.Size(90, 23);
            this.lbBaudrate.Text = "Baud Rate";
            // 
            // lbProtocol
            // 
            this.lbProtocol.Location = new System.Drawing.Point(127, 35);
            this.lbProtocol.Name = "lbProtocol";
            this.lbProtocol.Size = new System.Drawing.Size(90, 23);
            this.lbProtocol.Text = "Protocol";
            // 
            // lbComport
            // 
            this.lbComport.Location = new System.Drawing.Point(127, 10);
            this.lbComport.Name = "lbComport";
            this.lbComport.Size = new System.Drawing.Size(90, 23);
            this.lbComport.Text = "COM Port";
            // 
            // txtCmpResponse
            // 
            this.txtCmpResponse.Location = new System.Drawing.Point(262, 241);
            this.txtCmpResponse.Name = "txtCmpResponse";
            this.txtCmpResponse.Size = new System.Drawing.Size(245, 23);
            this.txtCmpResponse.TabIndex = 120;
            this.txtCmpResponse.Text = "!017060";
            // 
            // txtSendCmd
            // 
            this.txtSendCmd.Location = new System.Drawing.Point(262, 215);
            this.txtSendCmd.Name = "txtSendCmd";
            this.txtSendCmd.Size = new System.Drawing.Size(245, 23);
            this.txtSendCmd.TabIndex = 119;
            this.txtSendCmd.Text = "$01M";
            // 
            // txtSpan
            // 
            this.txtSpan.Location = new System.Drawing.Point(262, 190);
            this.txtSpan.Name = "txtSpan";
            this.txtSpan.Size = new System.Drawing.Size(109, 23);
            this.txtSpan.TabIndex = 118;
            this.txtSpan.Text = "100";
            // 
            // cboChecksum
            // 
            this.cboChecksum.Items.Add("Disable");
            this.cboChecksum.Items.Add("Enable");
            this.cboChecksum.Location = new System.Drawing.Point(262, 113);
            this.cboChecksum.Name = "cboChecksum";
            this.cboChecksum.Size = new System.Drawing.Size(109, 23);
            this.cboChecksum.TabIndex = 117;
            // 
            // cboFormat
            // 
            this.cboFormat.Items.Add("N,8,1");
            this.cboFormat.Items.Add("N,8,2");
            this.cboFormat.Items.Add("E,8,1");
            this.cboFormat.Items.Add("O,8,1");
            this.cboFormat.Location = new System.Drawing.Point(262, 87);
            this.cboFormat.Name = "cboFormat";
            this.cboFormat.Size = new System.Drawing.Size(109, 23);
            this.cboFormat.TabIndex = 116;
            // 
            // cboBaudrate
            // 
            this.cboBaudrate.Items.Add("115200");
            this.cboBaudrate.Items.Add("57600");
            this.cboBaudrate.Items.Add("38400");
            this.cboBaudrate.Items.Add("19200");
            this.cboBaudrate.Items.Add("9600");
            this.cboBaudrate.Items.Add("4800");
            this.cboBaudrate.Items.Add("2400");
            this.cboBaudrate.Items.Add("1200");
            this.cboBaudrate.Location = new System.Drawing.Point(262, 61);
            this.cboBaudrate.Name = "cboBaudrate";
            this.cboBaudrate.Size = new System.Drawing.Size(109, 23);
            this.cboBaudrate.TabIndex = 115;
            // 
            // cboProtocol
            // 
            this.cboProtocol.Items.Add("DCON");
            this.cboProtocol.Location = new System.Drawing.Point(262, 35);
            this.cboProtocol.Name = "cboProtocol";
            this.cboProtocol.Size = new System.Drawing.Size(109, 23);
            this.cboProtocol.TabIndex = 114;
            // 
            // cboComport
            // 
            this.cboComport.Location = new System.Drawing.Point(262, 10);
            this.cboComport.Name = "cboComport";
            this.cboComport.Size = new System.Drawing.Size(109, 23);
            this.cboComport.TabIndex = 113;
            this.cboComport.SelectedIndexChanged += new System.EventHandler(this.cboComport_SelectedIndexChanged);
            // 
            // cboClientPort
            // 
            this.cboClientPort.Location = new System.Drawing.Point(6, 30);
            this.cboClientPort.Name = "cboClientPort";
            this.cboClientPort.Size = new System.Drawing.Size(99, 23);
            this.cboClientPort.TabIndex = 99;
            this.cboClientPort.SelectedIndexChanged += new System.EventHandler(this.cboClientPort_SelectedIndexChanged);
            // 
            // lbSelectCom
            // 
            this.lbSelectCom.Location = new System.Drawing.Point(6, 7);
            this.lbSelectCom.Name = "lbSelectCom";
            this.lbSelectCom.Size = new System.Drawing.Size(96, 20);
            this.lbSelectCom.Text = "COM Port";
            // 
            // lstID
            // 
            this.lstID.Location = new System.Drawing.Point(9, 59);
            this.lstID.Name = "lstID";
            this.lstID.Size = new System.Drawing.Size(96, 322);
            this.lstID.TabIndex = 98;
            this.lstID.SelectedIndexChanged += new System.EventHandler(this.lstID_SelectedIndexChanged);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(387, 163);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(79, 34);
            this.btnSave.TabIndex = 57;
            this.btnSave.Text = "Save ";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnLoad
            // 
            this.btnLoad.Location = new System.Drawing.Point(387, 45);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(79, 34);
            this.btnLoad.TabIndex = 56;
            this.btnLoad.Text = "Load ";
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(387, 82);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(79, 34);
            this.btnRemove.TabIndex = 23;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(387, 122);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(79, 34);
            this.btnAdd.TabIndex = 22;
            this.btnAdd.Text = "Add >>";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lstCmd
            // 
            this.lstCmd.Location = new System.Drawing.Point(576, 7);
            this.lstCmd.Name = "lstCmd";
            this.lstCmd.Size = new System.Drawing.Size(138, 386);
            this.lstCmd.TabIndex = 14;
            this.lstCmd.SelectedIndexChanged += new System.EventHandler(this.lstCmd_SelectedIndexChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.ckLogToFile);
            this.tabPage2.Controls.Add(this.ckErrorOnly);
            this.tabPage2.Controls.Add(this.btnStop);
            this.tabPage2.Controls.Add(this.btnStart);
            this.tabPage2.Controls.Add(this.LV);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(728, 405);
            this.tabPage2.Text = "Data Logger";
            // 
            // ckLogToFile
            // 
            this.ckLogToFile.Checked = true;
            this.ckLogToFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckLogToFile.Location = new System.Drawing.Point(157, 9);
            this.ckLogToFile.Name = "ckLogToFile";
            this.ckLogToFile.Size = new System.Drawing.Size(99, 23);
            this.ckLogToFile.TabIndex = 20;
            this.ckLogToFile.Text = "Log To File";
            // 
            // ckErrorOnly
            // 
            this.ckErrorOnly.Location = new System.Drawing.Point(268, 9);
            this.ckErrorOnly.Name = "ckErrorOnly";
            this.ckErrorOnly.Size = new System.Drawing.Size(119, 23);
            this.ckErrorOnly.TabIndex = 19;
            this.ckErrorOnly.Text = "Log Error Only";
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(87, 3);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(64, 26);
            this.btnStop.TabIndex = 17;
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(17, 3);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(64, 26);
            this.btnStart.TabIndex = 16;
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // LV
            // 
            this.LV.Columns.Add(this.columnHeader1);
            this.LV.Columns.Add(this.columnHeader5);
            this.LV.Columns.Add(this.columnHeader6);
            this.LV.Columns.Add(this.columnHeader8);
            this.LV.Columns.Add(this.columnHeader9);
            this.LV.Columns.Add(this.columnHeader2);
            this.LV.Columns.Add(this.columnHeader3);
            this.LV.Columns.Add(this.columnHeader7);
            this.LV.Columns.Add(this.columnHeader4);
            this.LV.Location = new System.Drawing.Point(3, 34);
            this.LV.Name = "LV";
            this.LV.Size = new System.Drawing.Size(724, 311);
            this.LV.TabIndex = 14;
            this.LV.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "COM";
            this.columnHeader1.Width = 50;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Command";
            this.columnHeader5.Width = 80;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Response";
            this.columnHeader6.Width = 100;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Compared String";
            this.columnHeader8.Width = 100;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "Span(ms)";
            this.columnHeader9.Width = 60;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Result";
            this.columnHeader2.Width = 60;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Send Count";
            this.columnHeader3.Width = 80;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Compared Error Count";
            this.columnHeader7.Width = 100;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Timeout Count";
            this.columnHeader4.Width = 88;
            // 
            // opDlg
            // 
            this.opDlg.FileName = "Cmd_Config";
            this.opDlg.Filter = "*.txt | *.csv";
            // 
            // svDlg
            // 
            this.svDlg.FileName = "Cmd_Config";
            this.svDlg.Filter = "*.txt | *.csv";
            // 
            // lbAA
            // 
            this.lbAA.Location = new System.Drawing.Point(127, 139);
            this.lbAA.Name = "lbAA";
            this.lbAA.Size = new System.Drawing.Size(90, 23);
            this.lbAA.Text = "Address[Hex]";
            // 
            // txtAA
            // 
            this.txtAA.Location = new System.Drawing.Point(262, 139);
            this.txtAA.Name = "txtAA";
            this.txtAA.Size = new System.Drawing.Size(109, 23);
            this.txtAA.TabIndex = 140;
            this.txtAA.Text = "200";
            // 
            // frm_Logger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(742, 444);
            this.Controls.Add(this.tabControl1);
            this.Name = "frm_Logger";
            this.Text = "UI_Logger";
            this.Load += new System.EventHandler(this.frm_Logger_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frm_Logger_Closing);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
	}
}
