/*
 * Drives the module windows as a user would, by showing each form, pumping its message loop and
 * acting on its controls by name, then checking what they show against values read back through
 * the platform calls. Card builds the module record a window is opened with. Find, Click, Pump,
 * After and AnswerFileDialog are internal helpers that other test classes in the assembly can also
 * use. After and AnswerFileDialog together answer a blocking file dialog from a timer tick, so a
 * Save or Load click can return. Each test starts with Utility.Init and ends with the COM0 and
 * COM1 interfaces removed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    // The plug-in windows under Xvfb, driven through their controls, with the stand-ins.
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Utility.Init runs before each one.
        /// </summary>
        public PluginTests()
        {
            Utility.Init();
        }

        public void Dispose()
        {
            // Interface 0 on ports 0 and 1 are the two COM ports the tests open, so removing them
            // here stops a later test from finding them still registered.
            IOAPI.removeInterface(0, 0);
            IOAPI.removeInterface(0, 1);
        }

        // lets the window's timers and events run for a while
        internal static void Pump(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Windows Forms timers only tick while messages are processed, so this keeps calling
            // DoEvents, sleeping 10 ms each turn so the loop does not spin, until the time is up.
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        internal static T Find<T>(Control form, string name) where T : Control
        {
            // The search includes nested containers; if no control has the name, indexing [0]
            // throws and the test fails there.
            return (T)form.Controls.Find(name, true)[0];
        }

        // what a mouse click on the control does
        internal static void Click(Control control)
        {
            // Invoking the base OnClick still dispatches to the control's override, so a CheckBox
            // toggles Checked as on a real click, which PluginTests relies on for DO3 and ckXOR2.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        internal static CIO Card(short slot, string id)
        {
            CIO io = new CIO();
            io.module.ID = id;
            io.slotLocate = slot;
            // The id and slot are set first because LoadModuleINI fills the rest of the record
            // from the module's INI by id.
            Document.LoadModuleINI(id, ref io);
            return io;
        }

        [Fact]
        public void DigitalIODialogShowsInputsAndTogglesOutputs()
        {
            using (frm8KDIO form = new frm8KDIO(Card(0, "8055")))
            {
                form.Show();
                Pump(300);
                // The input value is shown as eight hex digits; 0xA5 is binary 10100101, so the
                // first two inputs differ and DI1 and DI2 are expected in different colours.
                Assert.Equal("000000A5", Find<Label>(form, "lbDIValue").Text);
                Assert.Equal(System.Drawing.Color.Black, Find<Label>(form, "DI1").BackColor);
                Assert.NotEqual(System.Drawing.Color.Black, Find<Label>(form, "DI2").BackColor);

                CheckBox do3 = Find<CheckBox>(form, "DO3");
                Click(do3);
                // The output is written during the click itself, before any pumping; DO3 is bit 3,
                // so the value read back is 1 << 3 = 8.
                Assert.Equal(8u, Platform.i8KReadDO(0));
                Pump(300);
                // The output label only updates on a timer tick, hence the pump, and it carries an
                // h suffix unlike the input label.
                Assert.Equal("00000008h", Find<Label>(form, "lbDOValue").Text);
                Assert.True(do3.Checked);
                Click(do3);
                // A second click clears the same bit, leaving all outputs at 0.
                Assert.Equal(0u, Platform.i8KReadDO(0));
                form.Close();
            }
        }

        // runs an action from the window's message loop after a while (a modal loop or a
        // dialog blocks the caller meanwhile)
        internal static void After(int milliseconds, Action action)
        {
            Timer timer = new Timer();
            timer.Interval = milliseconds;
            // The timer stops itself before running the action, so the action runs once even if it
            // takes longer than the interval.
            timer.Tick += (sender, e) => { timer.Stop(); action(); };
            timer.Start();
        }

        // types a file name into the open file dialog and presses its Save/Open button
        internal static void AnswerFileDialog(string fileName)
        {
            // Every open form is scanned, and every editable combo box on it gets the name, until
            // one with a Save or Open button is found.
            foreach (Form dialog in Application.OpenForms)
            {
                foreach (Control control in dialog.Controls)
                {
                    // DropDown style marks the editable file-name box, as opposed to list-only
                    // combo boxes.
                    if (control is ComboBox && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
                    {
                        control.Text = fileName;
                    }
                }
                foreach (Control control in dialog.Controls)
                {
                    if (control is Button && (control.Text == "Save" || control.Text == "Open"))
                    {
                        ((Button)control).PerformClick();
                        // Returning after the first button press answers only one dialog per call.
                        return;
                    }
                }
            }
        }

        [Fact]
        public void LoggerPollsComparesAndWritesItsReport()
        {
            Utility.sOption = new SearchComportOption();
            Utility.sOption.startAddress = 1;
            Utility.sOption.endAddress = 1;
            // Dropping the second baud rate and limiting the range to address 1 keeps the search
            // short; the module it finds on COM1 is what the logger later prefills from.
            Utility.sOption.baudrate.RemoveAt(1);
            Assert.True(Utility.OpenCom(1));
            Utility.SearchComport();
            string report = FileUtil.GetAppPath() + "Logger_Report";
            // The report folder is removed first so the file checks below only see files this run
            // wrote.
            if (Directory.Exists(report))
            {
                Directory.Delete(report, true);
            }

            frm_Logger form = new frm_Logger();
            try
            {
                form.Show();
                Pump(100);
                Assert.Equal(new object[] { "COM0", "COM1" }, new System.Collections.ArrayList(Find<ComboBox>(form, "cboComport").Items).ToArray());
                // prefill from the module found on COM1
                Find<ComboBox>(form, "cboClientPort").SelectedIndex = 0;
                // Selecting the client port and then the module ID fills the port, command and
                // expected response fields.
                Find<ListBox>(form, "lstID").SelectedIndex = 0;
                Assert.Equal("COM1", Find<ComboBox>(form, "cboComport").Text);
                Assert.Equal("$01M", Find<TextBox>(form, "txtSendCmd").Text);
                TextBox compare = Find<TextBox>(form, "txtCmpResponse");
                Assert.Equal("!017017", compare.Text);
                Button add = Find<Button>(form, "btnAdd");
                // Four commands are added: the exact reply, a shortened expected reply, the same
                // under compare mode 1, and address 5, where no module answers.
                Click(add);
                compare.Text = "!0170";
                Click(add);
                Find<ComboBox>(form, "cboCmpMode").SelectedIndex = 1;
                Click(add);
                Find<TextBox>(form, "txtAA").Text = "05";
                Find<TextBox>(form, "txtSendCmd").Text = "$05M";
                Click(add);
                Assert.Equal(4, Find<ListBox>(form, "lstCmd").Items.Count);

                Find<CheckBox>(form, "ckLogToFile").Checked = true;
                // Start keeps running until stopped, so Stop is queued from the message loop one
                // second ahead and the Start click returns only after it.
                After(1000, () => Click(Find<Button>(form, "btnStop")));
                Click(Find<Button>(form, "btnStart"));

                ListView lv = Find<ListView>(form, "LV");
                // Column 2 holds the last response and column 5 the compare result; row 0 needs a
                // nonzero count in column 6 and none in column 7.
                Assert.Equal("!017017", lv.Items[0].SubItems[2].Text);
                Assert.Equal("True", lv.Items[0].SubItems[5].Text);
                Assert.NotEqual("0", lv.Items[0].SubItems[6].Text);
                Assert.Equal("0", lv.Items[0].SubItems[7].Text);
                Assert.Equal("False", lv.Items[1].SubItems[5].Text);
                Assert.NotEqual("0", lv.Items[1].SubItems[7].Text);
                Assert.Equal("True", lv.Items[2].SubItems[5].Text);
                Assert.Equal("Timeout Error", lv.Items[3].SubItems[2].Text);
                Assert.Equal("0", lv.Items[3].SubItems[7].Text);
                // every pass sends each command once: as many timeouts as compare errors
                Assert.Equal(lv.Items[1].SubItems[7].Text, lv.Items[3].SubItems[8].Text);

                // one file an hour, each with the header
                string[] files = Directory.GetFiles(report, "Logger_*.csv");
                Assert.NotEmpty(files);
                Assert.All(files, file => Assert.StartsWith("Time,CmdIndex,COM,Command,Response", File.ReadAllLines(file)[0]));
                Assert.Contains(files, file => Array.Exists(File.ReadAllLines(file), line => line.Contains(",0,COM1,$01M,!017017,!017017,")));

                // save the list, then load it back, through the file dialogs
                string saved = FileUtil.GetAppPath() + "commands.csv";
                // Deleting first means the line count comes only from this save: one header plus
                // the four commands gives 5.
                File.Delete(saved);
                After(500, () => AnswerFileDialog(saved));
                Click(Find<Button>(form, "btnSave"));
                Assert.Equal(5, File.ReadAllLines(saved).Length);
                After(500, () => AnswerFileDialog(saved));
                Click(Find<Button>(form, "btnLoad"));
                ListBox commands = Find<ListBox>(form, "lstCmd");
                Assert.Equal(4, commands.Items.Count);
                commands.SelectedIndex = 3;
                Assert.Equal("$05M", Find<TextBox>(form, "txtSendCmd").Text);
                // The address comes back with an h suffix after loading, though 05 was typed.
                Assert.Equal("05h", Find<TextBox>(form, "txtAA").Text);
                Assert.Equal(1, Find<ComboBox>(form, "cboCmpMode").SelectedIndex);

                // a list with only its header leaves no rows behind
                string header = File.ReadAllLines(saved)[0];
                // Only the first line of the saved file, its header, is kept.
                File.WriteAllLines(saved, new[] { header });
                After(500, () => AnswerFileDialog(saved));
                Click(Find<Button>(form, "btnLoad"));
                Assert.Empty(commands.Items);

                // a Modbus command, with a file of its own, between DCON ones
                string dcon = "COM1,DCON,115200,N81,0,1,-1,200,200,$01M,!017017,Full Match,True,Logger,Overwrite,1,";
                File.WriteAllLines(saved, new[] { header, dcon, "COM1,RTU,115200,N81,0,3,-1,200,200,03 46 00,,Full Match,False,rtu,Overwrite,1,", dcon });
                After(500, () => AnswerFileDialog(saved));
                Click(Find<Button>(form, "btnLoad"));
                After(1000, () => Click(Find<Button>(form, "btnStop")));
                Click(Find<Button>(form, "btnStart"));
                Assert.Equal(2, lv.Items.Count);
                Assert.Equal("True", lv.Items[1].SubItems[5].Text);
            }
            finally
            {
                // Close and Dispose sit in finally so the window is gone even when an assertion
                // above fails.
                form.Close();
                form.Dispose();
                // its handlers stay on EventCenter: no message boxes from a closed window
                typeof(frm_Logger).GetField("activated", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            }
        }

        [Fact]
        public void EncoderDialogSetsAndPollsTheCard()
        {
            // on a slot without the card nothing is read and polling stays off
            using (frmI8093W empty = new frmI8093W(Card(5, "8093W")))
            {
                empty.Show();
                Find<TextBox>(empty, "txtCH00").Text = "-";
                // Slot 5 has no card, so after 300 ms of pumping nothing has overwritten the "-"
                // typed into channel 0 and no library version was read.
                Pump(300);
                Assert.Equal("", Find<TextBox>(empty, "txtLibVer").Text);
                Assert.Equal("-", Find<TextBox>(empty, "txtCH00").Text);
                empty.Close();
            }
            using (frmI8093W form = new frmI8093W(Card(2, "8093W")))
            {
                form.Show();
                Assert.NotNull(form.Icon);
                // On slot 2 the version fields are filled while the form is shown, without any
                // pumping.
                Assert.Equal("0100", Find<TextBox>(form, "txtLibVer").Text);
                Assert.Equal("0103", Find<TextBox>(form, "txtFirmware").Text);
                // The preset is entered in hex: 1F4 is 500, which channel 1 shows in decimal after
                // the next poll.
                Find<TextBox>(form, "txtPreset1").Text = "1F4";
                Click(Find<Button>(form, "cmdPreset1"));
                Pump(300);
                Assert.Equal("500", Find<TextBox>(form, "txtCH01").Text);

                CheckBox xor = Find<CheckBox>(form, "ckXOR2");
                Click(xor);
                int status = 0;
                // The XOR setting is read back through the card library with slot 2 and index 2 to
                // confirm the click wrote it.
                pac8093WNet.pac8093W.ReadXor(2, 2, ref status);
                Assert.Equal(1, status);
                Assert.True(xor.Checked);

                Find<ComboBox>(form, "cboMode").SelectedIndex = 3;
                Pump(300);
                // After the mode changes to index 3, the next poll shows channel 1 as 0.
                Assert.Equal("0", Find<TextBox>(form, "txtCH01").Text);
                form.Close();
            }
        }

        [Fact]
        public void PwmDialogSetsStartsAndShowsChannels()
        {
            using (IOModule.frmI8088W empty = new IOModule.frmI8088W(Card(5, "8088W")))
            {
                empty.Show();
                Pump(300);
                Assert.Equal("", Find<TextBox>(empty, "txtLibVer").Text);
                // With no card in slot 5 the state labels stay empty as well as the version box.
                Assert.Equal("", Find<Label>(empty, "State0").Text);
                empty.Close();
            }
            using (IOModule.frmI8088W form = new IOModule.frmI8088W(Card(1, "8088W")))
            {
                form.Show();
                Assert.Equal("0102", Find<TextBox>(form, "txtFirmware").Text);
                Find<TextBox>(form, "Freq2").Text = "2000";
                Find<TextBox>(form, "Duty2").Text = "25";
                Click(Find<Button>(form, "Set2"));
                // Set2 writes frequency and duty, and clicking Start2 starts channel 2; the state
                // labels update on the next poll.
                Click(Find<CheckBox>(form, "Start2"));
                Pump(300);
                Assert.Equal("2000 Hz, 25 %, Run", Find<Label>(form, "State2").Text);
                // Channel 0 was never set, so its label reads zero frequency, zero duty and Stop.
                Assert.Equal("0 Hz, 0 %, Stop", Find<Label>(form, "State0").Text);
                form.Close();
            }
        }
    }
}
