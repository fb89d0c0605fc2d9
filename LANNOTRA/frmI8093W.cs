/*
 * Provides a modal test panel for a three-channel encoder card driven through pac8093W. The
 * constructor initialises the card at the slot. On success it fills the version fields, copies
 * each channel's XOR bit into its checkbox and sets the static activated flag, which Load checks
 * before starting a 100 ms polling timer. Each tick reads the counter, index, latch-enable,
 * latched and frequency values for channels 0 to 2 into text boxes. The checkbox and button
 * handlers read the channel number from the control's Tag and write settings back to the card.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using LANNOTRA;
using pac8093WNet;

namespace LANNOTRA
{
	public class frmI8093W : System.Windows.Forms.Form
	{
		#region Windows Form Designer generated code

        /// <summary>
        /// Static, so every instance shares it: opening a second form on another slot changes the
        /// slot used by the handlers and timer of every open form.
        /// </summary>
        private static short slotIndex = 0;
        /// <summary>
        /// Set only after Init returns 0. Load reads it to decide whether to start polling.
        /// </summary>
        private static bool activated = false;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TextBox txtFirmware;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtLibVer;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ComboBox cboMode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox ckLatch2;
        private System.Windows.Forms.CheckBox ckLatch1;
        private System.Windows.Forms.CheckBox ckLatch0;
        private System.Windows.Forms.TextBox txtEn2;
        private System.Windows.Forms.TextBox txtEn1;
        private System.Windows.Forms.TextBox txtEn0;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Button cmdPreset2;
        private System.Windows.Forms.Button cmdPreset1;
        private System.Windows.Forms.Button cmdPreset0;
        private System.Windows.Forms.TextBox txtFreq2;
        private System.Windows.Forms.TextBox txtFreq1;
        private System.Windows.Forms.TextBox txtFreq0;
        private System.Windows.Forms.TextBox txtPreset2;
        private System.Windows.Forms.TextBox txtPreset1;
        private System.Windows.Forms.TextBox txtPreset0;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox ckXOR2;
        private System.Windows.Forms.CheckBox ckXOR1;
        private System.Windows.Forms.CheckBox ckXOR0;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtZ2;
        private System.Windows.Forms.TextBox txtZ1;
        private System.Windows.Forms.TextBox txtZ0;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtL2;
        private System.Windows.Forms.TextBox txtL1;
        private System.Windows.Forms.TextBox txtL0;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.TextBox txtCH02;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtCH01;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtCH00;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtSlot;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer1;
        #endregion

		public frmI8093W(CIO io)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Must follow InitializeComponent, because it writes to the text boxes and checkboxes
            // created there.
            Initfrm93W(io.slotLocate);
        }
        private void Initfrm93W(short slot)
        {
            short ret = -1;
            slotIndex = slot;
            // Cleared first so that a failed Init leaves polling off, even if an earlier form had
            // set the shared flag.
            activated = false;
            // 0 means success. Any other result skips everything below, leaving the version and
            // slot fields empty and the XOR boxes unchecked.
            ret = pac8093W.Init(slotIndex);
            if (ret == 0)
            {
                // {0:X4} prints at least four uppercase hex digits, so 0x203 shows as 0203.
                txtLibVer.Text = string.Format("{0:X4}", pac8093W.LibVersion());
                txtSlot.Text = slotIndex.ToString();
                txtFirmware.Text = string.Format("{0:X4}", pac8093W.FirmwareVersion(slotIndex));
                for (short i = 0; i < 3; i++)
                {
                    // When the card's bit differs from the box, setting Checked raises
                    // CheckStateChanged, so SetXor runs and writes that same value back.
                    GetChannelXOR(i);
                }
                activated = true;
            }
        }

        private void SetPresetValue(object sender, EventArgs e)
        {
            TextBox[] PresetTxts = { txtPreset0, txtPreset1, txtPreset2 };
            // The Tag strings "0", "1" and "2" pick the channel, which also indexes the preset box
            // array.
            short i = Convert.ToInt16(((Button)sender).Tag);
            // Convert.ToInt32 reads the text as base 16, as the label asks. Empty or non-hex text
            // throws before anything reaches the card.
            pac8093W.SetPreset(slotIndex, i, Convert.ToInt32(PresetTxts[i].Text, 16));
        }

        /// <summary>
        /// The channel comes from the sender's Tag, so Tag must be 0, 1 or 2. A checked box writes
        /// 1 to the card and a cleared box writes 0.
        /// </summary>
        private void SetLatchIndex(object sender, EventArgs e)
        {
            short i = Convert.ToInt16(((CheckBox)sender).Tag);
            CheckBox[] ckIndexLatchs = { ckLatch0, ckLatch1, ckLatch2 };

            if (ckIndexLatchs[i].Checked)
                pac8093W.SetIndexLatchStatus(slotIndex, i, 1);
            else
                pac8093W.SetIndexLatchStatus(slotIndex, i, 0);
        }

        /// <summary>
        /// Writes the bit, then reads it back through GetChannelXOR so the box shows what the card
        /// reports.
        /// </summary>
        private void SetXor(object sender, EventArgs e)
        {
            int Ckstatus;
            CheckBox[] ckXORs = { ckXOR0, ckXOR1, ckXOR2 };
            short i = Convert.ToInt16(((CheckBox)sender).Tag);
            if (ckXORs[i].Checked)
            {
                Ckstatus = 1;
            }
            else
            {
                Ckstatus = 0;
            }
            pac8093W.SetXor(slotIndex, i, Ckstatus);
            GetChannelXOR(i);
        }
        private void GetChannelXOR(short ch)
        {
            CheckBox[] ckXORs = { ckXOR0, ckXOR1, ckXOR2 };
            int xorStatus = 0;
            pac8093W.ReadXor(slotIndex, ch, ref xorStatus);
            // Any nonzero status counts as set.
            if (xorStatus == 0)
            {
                ckXORs[ch].Checked = false;
            }
            else
            {
                ckXORs[ch].Checked = true;
            }
        }
        private void frmI8093W_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Polling stops before the form closes.
            timer1.Enabled = false;
        }

        private void frmI8093W_Load(object sender, System.EventArgs e)
        {
            timer1.Enabled = false;
            // Polls only if Init succeeded; otherwise the encoder fields stay blank.
            if (activated)
            {
                // 100 ms gives about ten refreshes per second.
                timer1.Interval = 100;
                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Reads each channel in turn and shows every value in decimal, unlike the hex preset
        /// entry. The locals are shared across the three channels within a tick.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            int Iv = 0;
            int En = 0;
            int Latch = 0;
            TextBox[] txtCHs = { txtCH00, txtCH01, txtCH02 };
            TextBox[] txtEnables = { txtEn0, txtEn1, txtEn2 };
            TextBox[] txtLatchs = { txtL0, txtL1, txtL2 };
            TextBox[] txtIndexes = { txtZ0, txtZ1, txtZ2 };
            TextBox[] txtFreqs = { txtFreq0, txtFreq1, txtFreq2 };
            int value = 0;
            float freq = 0;
            // Get counter
            for (short i = 0; i < 3; i++)
            {
                pac8093W.ReadEncoder(slotIndex, i, ref value);
                txtCHs[i].Text = value.ToString();

                //Get Index last value
                pac8093W.ReadIndex(slotIndex, i, ref Iv);
                txtIndexes[i].Text = Iv.ToString();

                //Get En latched value
                pac8093W.GetIndexLatchStatus(slotIndex, i, ref En, ref Latch);
                txtEnables[i].Text = En.ToString();
                txtLatchs[i].Text = Latch.ToString();

                //Get Frequency
                pac8093W.ReadFreq(slotIndex, i, ref freq);

                // float.ToString follows the current culture, so the decimal separator can vary.
                txtFreqs[i].Text = freq.ToString();

            }
        }

        private void cboMode_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // SelectedIndex follows the item order, which is 0 Stop, 1 CW/CCW, 2 Dir/Pulse and 3
            // A/B Phase. That index is passed straight to the card as the mode.
            short t = (short)cboMode.SelectedIndex;

            for (short i = 0; i < 3; i++)
            {
                // One mode applies to all three channels. Each counter is reset right after its
                // mode is set.
                pac8093W.SetChannelMode(slotIndex, i, t);
                pac8093W.ResetEncoder(slotIndex, i);
            }
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose releases the designer container; the base call then
			// disposes the form and its child controls.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmI8093W));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.txtFirmware = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtLibVer = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.cboMode = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.ckLatch2 = new System.Windows.Forms.CheckBox();
            this.ckLatch1 = new System.Windows.Forms.CheckBox();
            this.ckLatch0 = new System.Windows.Forms.CheckBox();
            this.txtEn2 = new System.Windows.Forms.TextBox();
            this.txtEn1 = new System.Windows.Forms.TextBox();
            this.txtEn0 = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.cmdPreset2 = new System.Windows.Forms.Button();
            this.cmdPreset1 = new System.Windows.Forms.Button();
            this.cmdPreset0 = new System.Windows.Forms.Button();
            this.txtFreq2 = new System.Windows.Forms.TextBox();
            this.txtFreq1 = new System.Windows.Forms.TextBox();
            this.txtFreq0 = new System.Windows.Forms.TextBox();
            this.txtPreset2 = new System.Windows.Forms.TextBox();
            this.txtPreset1 = new System.Windows.Forms.TextBox();
            this.txtPreset0 = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.ckXOR2 = new System.Windows.Forms.CheckBox();
            this.ckXOR1 = new System.Windows.Forms.CheckBox();
            this.ckXOR0 = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtZ2 = new System.Windows.Forms.TextBox();
            this.txtZ1 = new System.Windows.Forms.TextBox();
            this.txtZ0 = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtL2 = new System.Windows.Forms.TextBox();
            this.txtL1 = new System.Windows.Forms.TextBox();
            this.txtL0 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.txtCH02 = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txtCH01 = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtCH00 = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtSlot = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(3, 35);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(549, 344);
            this.tabControl1.TabIndex = 263;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.txtFirmware);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.txtLibVer);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(541, 315);
            this.tabPage1.Text = "Basic Information";
            // 
            // txtFirmware
            // 
            this.txtFirmware.Location = new System.Drawing.Point(164, 56);
            this.txtFirmware.Name = "txtFirmware";
            this.txtFirmware.ReadOnly = true;
            this.txtFirmware.Size = new System.Drawing.Size(75, 23);
            this.txtFirmware.TabIndex = 223;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(34, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(117, 24);
            this.label2.Text = "Firmware Version";
            // 
            // txtLibVer
            // 
            this.txtLibVer.Location = new System.Drawing.Point(164, 20);
            this.txtLibVer.Name = "txtLibVer";
            this.txtLibVer.ReadOnly = true;
            this.txtLibVer.Size = new System.Drawing.Size(75, 23);
            this.txtLibVer.TabIndex = 222;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(34, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(95, 24);
            this.label4.Text = "Library Version";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.cboMode);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.ckLatch2);
            this.tabPage2.Controls.Add(this.ckLatch1);
            this.tabPage2.Controls.Add(this.ckLatch0);
            this.tabPage2.Controls.Add(this.txtEn2);
            this.tabPage2.Controls.Add(this.txtEn1);
            this.tabPage2.Controls.Add(this.txtEn0);
            this.tabPage2.Controls.Add(this.label15);
            this.tabPage2.Controls.Add(this.label16);
            this.tabPage2.Controls.Add(this.label17);
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.cmdPreset2);
            this.tabPage2.Controls.Add(this.cmdPreset1);
            this.tabPage2.Controls.Add(this.cmdPreset0);
            this.tabPage2.Controls.Add(this.txtFreq2);
            this.tabPage2.Controls.Add(this.txtFreq1);
            this.tabPage2.Controls.Add(this.txtFreq0);
            this.tabPage2.Controls.Add(this.txtPreset2);
            this.tabPage2.Controls.Add(this.txtPreset1);
            this.tabPage2.Controls.Add(this.txtPreset0);
            this.tabPage2.Controls.Add(this.label13);
            this.tabPage2.Controls.Add(this.ckXOR2);
            this.tabPage2.Controls.Add(this.ckXOR1);
            this.tabPage2.Controls.Add(this.ckXOR0);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.txtZ2);
            this.tabPage2.Controls.Add(this.txtZ1);
            this.tabPage2.Controls.Add(this.txtZ0);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Controls.Add(this.txtL2);
            this.tabPage2.Controls.Add(this.txtL1);
            this.tabPage2.Controls.Add(this.txtL0);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.btnReset);
            this.tabPage2.Controls.Add(this.btnExit);
            this.tabPage2.Controls.Add(this.txtCH02);
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.txtCH01);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.txtCH00);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(541, 315);
            this.tabPage2.Text = "Encoder";
            // 
            // cboMode
            // 
            this.cboMode.Items.Add("Stop");
            this.cboMode.Items.Add("CW/CCW");
            this.cboMode.Items.Add("Dir/Pulse");
            this.cboMode.Items.Add("A/B Phase");
            this.cboMode.Location = new System.Drawing.Point(161, 13);
            this.cboMode.Name = "cboMode";
            this.cboMode.Size = new System.Drawing.Size(150, 23);
            this.cboMode.TabIndex = 301;
            this.cboMode.SelectedIndexChanged += new System.EventHandler(this.cboMode_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 14);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(147, 22);
            this.label3.Text = "8093W Channel Mode";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(320, 47);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(129, 18);
            this.label7.Text = "Latch Enable Status";
            // 
            // ckLatch2
            // 
            this.ckLatch2.Location = new System.Drawing.Point(389, 130);
            this.ckLatch2.Name = "ckLatch2";
            this.ckLatch2.Size = new System.Drawing.Size(146, 24);
            this.ckLatch2.TabIndex = 288;
            this.ckLatch2.Tag = "2";
            this.ckLatch2.Text = "Enable Latch Index";
            this.ckLatch2.CheckStateChanged += new System.EventHandler(this.SetLatchIndex);
            // 
            // ckLatch1
            // 
            this.ckLatch1.Location = new System.Drawing.Point(388, 101);
            this.ckLatch1.Name = "ckLatch1";
            this.ckLatch1.Size = new System.Drawing.Size(146, 22);
            this.ckLatch1.TabIndex = 287;
            this.ckLatch1.Tag = "1";
            this.ckLatch1.Text = "Enable Latch Index";
            this.ckLatch1.CheckStateChanged += new System.EventHandler(this.SetLatchIndex);
            // 
            // ckLatch0
            // 
            this.ckLatch0.Location = new System.Drawing.Point(389, 73);
            this.ckLatch0.Name = "ckLatch0";
            this.ckLatch0.Size = new System.Drawing.Size(146, 22);
            this.ckLatch0.TabIndex = 286;
            this.ckLatch0.Tag = "0";
            this.ckLatch0.Text = "Enable Latch Index";
            this.ckLatch0.CheckStateChanged += new System.EventHandler(this.SetLatchIndex);
            // 
            // txtEn2
            // 
            this.txtEn2.Location = new System.Drawing.Point(344, 128);
            this.txtEn2.Name = "txtEn2";
            this.txtEn2.Size = new System.Drawing.Size(26, 23);
            this.txtEn2.TabIndex = 285;
            // 
            // txtEn1
            // 
            this.txtEn1.Location = new System.Drawing.Point(344, 99);
            this.txtEn1.Name = "txtEn1";
            this.txtEn1.Size = new System.Drawing.Size(26, 23);
            this.txtEn1.TabIndex = 284;
            // 
            // txtEn0
            // 
            this.txtEn0.Location = new System.Drawing.Point(344, 70);
            this.txtEn0.Name = "txtEn0";
            this.txtEn0.Size = new System.Drawing.Size(26, 23);
            this.txtEn0.TabIndex = 283;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(5, 257);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(42, 22);
            this.label15.Text = "CH:02";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(5, 228);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(42, 23);
            this.label16.Text = "CH:01";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(5, 199);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(42, 22);
            this.label17.Text = "CH:00";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(199, 175);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(77, 24);
            this.label14.Text = "Frequency";
            // 
            // cmdPreset2
            // 
            this.cmdPreset2.Location = new System.Drawing.Point(163, 133);
            this.cmdPreset2.Name = "cmdPreset2";
            this.cmdPreset2.Size = new System.Drawing.Size(34, 21);
            this.cmdPreset2.TabIndex = 282;
            this.cmdPreset2.Tag = "2";
            this.cmdPreset2.Text = "Set";
            this.cmdPreset2.Click += new System.EventHandler(this.SetPresetValue);
            // 
            // cmdPreset1
            // 
            this.cmdPreset1.Location = new System.Drawing.Point(163, 104);
            this.cmdPreset1.Name = "cmdPreset1";
            this.cmdPreset1.Size = new System.Drawing.Size(34, 23);
            this.cmdPreset1.TabIndex = 281;
            this.cmdPreset1.Tag = "1";
            this.cmdPreset1.Text = "Set";
            this.cmdPreset1.Click += new System.EventHandler(this.SetPresetValue);
            // 
            // cmdPreset0
            // 
            this.cmdPreset0.Location = new System.Drawing.Point(163, 74);
            this.cmdPreset0.Name = "cmdPreset0";
            this.cmdPreset0.Size = new System.Drawing.Size(34, 24);
            this.cmdPreset0.TabIndex = 280;
            this.cmdPreset0.Tag = "0";
            this.cmdPreset0.Text = "Set";
            this.cmdPreset0.Click += new System.EventHandler(this.SetPresetValue);
            // 
            // txtFreq2
            // 
            this.txtFreq2.Location = new System.Drawing.Point(199, 256);
            this.txtFreq2.Name = "txtFreq2";
            this.txtFreq2.Size = new System.Drawing.Size(93, 23);
            this.txtFreq2.TabIndex = 279;
            // 
            // txtFreq1
            // 
            this.txtFreq1.Location = new System.Drawing.Point(199, 227);
            this.txtFreq1.Name = "txtFreq1";
            this.txtFreq1.Size = new System.Drawing.Size(93, 23);
            this.txtFreq1.TabIndex = 278;
            // 
            // txtFreq0
            // 
            this.txtFreq0.Location = new System.Drawing.Point(199, 199);
            this.txtFreq0.Name = "txtFreq0";
            this.txtFreq0.Size = new System.Drawing.Size(93, 23);
            this.txtFreq0.TabIndex = 277;
            // 
            // txtPreset2
            // 
            this.txtPreset2.Location = new System.Drawing.Point(49, 130);
            this.txtPreset2.Name = "txtPreset2";
            this.txtPreset2.Size = new System.Drawing.Size(108, 23);
            this.txtPreset2.TabIndex = 276;
            this.txtPreset2.Text = "0";
            // 
            // txtPreset1
            // 
            this.txtPreset1.Location = new System.Drawing.Point(49, 101);
            this.txtPreset1.Name = "txtPreset1";
            this.txtPreset1.Size = new System.Drawing.Size(108, 23);
            this.txtPreset1.TabIndex = 275;
            this.txtPreset1.Text = "0";
            // 
            // txtPreset0
            // 
            this.txtPreset0.Location = new System.Drawing.Point(49, 74);
            this.txtPreset0.Name = "txtPreset0";
            this.txtPreset0.Size = new System.Drawing.Size(108, 23);
            this.txtPreset0.TabIndex = 274;
            this.txtPreset0.Text = "0";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(49, 47);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(120, 18);
            this.label13.Text = "Preset Value (Hex)";
            // 
            // ckXOR2
            // 
            this.ckXOR2.Location = new System.Drawing.Point(203, 131);
            this.ckXOR2.Name = "ckXOR2";
            this.ckXOR2.Size = new System.Drawing.Size(83, 22);
            this.ckXOR2.TabIndex = 273;
            this.ckXOR2.Tag = "2";
            this.ckXOR2.Text = "XOR Bit";
            this.ckXOR2.CheckStateChanged += new System.EventHandler(this.SetXor);
            // 
            // ckXOR1
            // 
            this.ckXOR1.Location = new System.Drawing.Point(203, 103);
            this.ckXOR1.Name = "ckXOR1";
            this.ckXOR1.Size = new System.Drawing.Size(83, 22);
            this.ckXOR1.TabIndex = 272;
            this.ckXOR1.Tag = "1";
            this.ckXOR1.Text = "XOR Bit";
            this.ckXOR1.CheckStateChanged += new System.EventHandler(this.SetXor);
            // 
            // ckXOR0
            // 
            this.ckXOR0.Location = new System.Drawing.Point(203, 75);
            this.ckXOR0.Name = "ckXOR0";
            this.ckXOR0.Size = new System.Drawing.Size(83, 21);
            this.ckXOR0.TabIndex = 271;
            this.ckXOR0.Tag = "0";
            this.ckXOR0.Text = "XOR Bit";
            this.ckXOR0.CheckStateChanged += new System.EventHandler(this.SetXor);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(268, 45);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(59, 24);
            this.label9.Text = "Z_Index";
            // 
            // txtZ2
            // 
            this.txtZ2.Location = new System.Drawing.Point(287, 129);
            this.txtZ2.Name = "txtZ2";
            this.txtZ2.Size = new System.Drawing.Size(27, 23);
            this.txtZ2.TabIndex = 270;
            // 
            // txtZ1
            // 
            this.txtZ1.Location = new System.Drawing.Point(287, 100);
            this.txtZ1.Name = "txtZ1";
            this.txtZ1.Size = new System.Drawing.Size(27, 23);
            this.txtZ1.TabIndex = 269;
            // 
            // txtZ0
            // 
            this.txtZ0.Location = new System.Drawing.Point(287, 71);
            this.txtZ0.Name = "txtZ0";
            this.txtZ0.Size = new System.Drawing.Size(27, 23);
            this.txtZ0.TabIndex = 268;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(301, 175);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(69, 18);
            this.label8.Text = "Latched_Z";
            // 
            // txtL2
            // 
            this.txtL2.Location = new System.Drawing.Point(317, 256);
            this.txtL2.Name = "txtL2";
            this.txtL2.Size = new System.Drawing.Size(26, 23);
            this.txtL2.TabIndex = 267;
            // 
            // txtL1
            // 
            this.txtL1.Location = new System.Drawing.Point(317, 227);
            this.txtL1.Name = "txtL1";
            this.txtL1.Size = new System.Drawing.Size(26, 23);
            this.txtL1.TabIndex = 266;
            // 
            // txtL0
            // 
            this.txtL0.Location = new System.Drawing.Point(317, 198);
            this.txtL0.Name = "txtL0";
            this.txtL0.Size = new System.Drawing.Size(26, 23);
            this.txtL0.TabIndex = 265;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(74, 175);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 24);
            this.label5.Text = "Encoder Value";
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(371, 199);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(129, 28);
            this.btnReset.TabIndex = 264;
            this.btnReset.Text = "Reset Encoder";
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(371, 257);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(129, 24);
            this.btnExit.TabIndex = 263;
            this.btnExit.Text = "Exit";
            // 
            // txtCH02
            // 
            this.txtCH02.Location = new System.Drawing.Point(53, 257);
            this.txtCH02.Name = "txtCH02";
            this.txtCH02.Size = new System.Drawing.Size(133, 23);
            this.txtCH02.TabIndex = 261;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(5, 133);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(42, 21);
            this.label12.Text = "CH:02";
            // 
            // txtCH01
            // 
            this.txtCH01.Location = new System.Drawing.Point(53, 228);
            this.txtCH01.Name = "txtCH01";
            this.txtCH01.Size = new System.Drawing.Size(133, 23);
            this.txtCH01.TabIndex = 260;
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(5, 104);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(42, 28);
            this.label11.Text = "CH:01";
            // 
            // txtCH00
            // 
            this.txtCH00.Location = new System.Drawing.Point(53, 199);
            this.txtCH00.Name = "txtCH00";
            this.txtCH00.Size = new System.Drawing.Size(133, 23);
            this.txtCH00.TabIndex = 259;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(5, 75);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(42, 28);
            this.label10.Text = "CH:00";
            // 
            // txtSlot
            // 
            this.txtSlot.Location = new System.Drawing.Point(133, 4);
            this.txtSlot.Name = "txtSlot";
            this.txtSlot.Size = new System.Drawing.Size(74, 23);
            this.txtSlot.TabIndex = 265;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(5, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 18);
            this.label1.Text = "I-8093W slot Index";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // frmI8093W
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 384);
            this.Controls.Add(this.txtSlot);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmI8093W";
            this.Text = "frmI8093W";
            this.Load += new System.EventHandler(this.frmI8093W_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmI8093W_Closing);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion
	}
}
