/*
 * Dialog that drives one PWM card through the pac8088W library. The constructor builds one control
 * row per channel from io.module.pwmCh, then initializes the card in io.slotLocate and reads its
 * versions. That outcome sets the shared activated flag, which the Load handler checks before
 * starting the 100 ms poll timer. Set and Start write one channel each, the timer reads every
 * channel back into its state label, and closing stops the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANNOTRA;
using pac8088WNet;

namespace IOModule
{
	/// <summary>
	/// Dialog for one I-8088W card. It reads the versions when constructed, builds one row per PWM
	/// channel, then polls every channel's state every 100 ms while open.
	/// </summary>
	public class frmI8088W : System.Windows.Forms.Form
	{
		/// <summary>
		/// Static, so every instance of this form shares one slot and one activation flag.
		/// </summary>
		private static short slotIndex = 0;
		private static bool activated = false;

		private System.Windows.Forms.Label lbSlot;
		private System.Windows.Forms.TextBox txtSlot;
		private System.Windows.Forms.Label lbLibVer;
		private System.Windows.Forms.TextBox txtLibVer;
		private System.Windows.Forms.Label lbFirmware;
		private System.Windows.Forms.TextBox txtFirmware;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TextBox[] txtFreq = null;
		private System.Windows.Forms.TextBox[] txtDuty = null;
		private System.Windows.Forms.CheckBox[] ckStart = null;
		private System.Windows.Forms.Label[] lbState = null;
		private CIO gIO = null;

		public frmI8088W(CIO io)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// gIO must be set before InitPWM and the timer, which read the channel count from it.
			gIO = io;
			this.InitPWM(gIO.module.pwmCh);
			Initfrm88W(io.slotLocate);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components holds timer1, so disposing it also disposes the timer.
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lbSlot = new System.Windows.Forms.Label();
			this.txtSlot = new System.Windows.Forms.TextBox();
			this.lbLibVer = new System.Windows.Forms.Label();
			this.txtLibVer = new System.Windows.Forms.TextBox();
			this.lbFirmware = new System.Windows.Forms.Label();
			this.txtFirmware = new System.Windows.Forms.TextBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// lbSlot
			// 
			this.lbSlot.Location = new System.Drawing.Point(7, 9);
			this.lbSlot.Name = "lbSlot";
			this.lbSlot.Size = new System.Drawing.Size(40, 20);
			this.lbSlot.Text = "Slot";
			// 
			// txtSlot
			// 
			this.txtSlot.Location = new System.Drawing.Point(50, 7);
			this.txtSlot.Name = "txtSlot";
			this.txtSlot.ReadOnly = true;
			this.txtSlot.Size = new System.Drawing.Size(40, 20);
			// 
			// lbLibVer
			// 
			this.lbLibVer.Location = new System.Drawing.Point(105, 9);
			this.lbLibVer.Name = "lbLibVer";
			this.lbLibVer.Size = new System.Drawing.Size(75, 20);
			this.lbLibVer.Text = "Lib Version";
			// 
			// txtLibVer
			// 
			this.txtLibVer.Location = new System.Drawing.Point(180, 7);
			this.txtLibVer.Name = "txtLibVer";
			this.txtLibVer.ReadOnly = true;
			this.txtLibVer.Size = new System.Drawing.Size(60, 20);
			// 
			// lbFirmware
			// 
			this.lbFirmware.Location = new System.Drawing.Point(255, 9);
			this.lbFirmware.Name = "lbFirmware";
			this.lbFirmware.Size = new System.Drawing.Size(65, 20);
			this.lbFirmware.Text = "Firmware";
			// 
			// txtFirmware
			// 
			this.txtFirmware.Location = new System.Drawing.Point(320, 7);
			this.txtFirmware.Name = "txtFirmware";
			this.txtFirmware.ReadOnly = true;
			this.txtFirmware.Size = new System.Drawing.Size(60, 20);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(520, 300);
			this.Controls.Add(this.lbSlot);
			this.Controls.Add(this.txtSlot);
			this.Controls.Add(this.lbLibVer);
			this.Controls.Add(this.txtLibVer);
			this.Controls.Add(this.lbFirmware);
			this.Controls.Add(this.txtFirmware);
			this.Name = "frmI8088W";
			this.Text = "frmI8088W";
			this.Load += new System.EventHandler(this.frmI8088W_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmI8088W_Closing);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// One row per channel: frequency (Hz), duty (%), Set, Start and the state read back. The
		/// controls are named with the channel index, e.g. "Freq3", and Set/Start carry it in Tag.
		/// </summary>
		private void InitPWM(int pwmCh)
		{
			try
			{
				int intRowWidth = 28;
				int intTopSet = 40;
				txtFreq = new System.Windows.Forms.TextBox[pwmCh];
				txtDuty = new System.Windows.Forms.TextBox[pwmCh];
				ckStart = new System.Windows.Forms.CheckBox[pwmCh];
				lbState = new System.Windows.Forms.Label[pwmCh];
				// Rows are 28 px apart from y = 40, so channel 3 sits at y = 124; the Tag on Set
				// and Start is the channel index the handlers use to find their row's controls.
				for(int i = 0;i<pwmCh;i++)
				{
					int y = intTopSet + i*intRowWidth;
					Label lbCh = new System.Windows.Forms.Label();
					lbCh.Text = "CH:" + i.ToString();
					lbCh.Location = new System.Drawing.Point(7, y + 2);
					lbCh.Size = new System.Drawing.Size(40, 20);
					this.Controls.Add(lbCh);

					txtFreq[i] = new System.Windows.Forms.TextBox();
					txtFreq[i].Name = "Freq" + i.ToString();
					// The defaults show 1000 Hz at 50 % but are not sent to the card until Set is
					// clicked.
					txtFreq[i].Text = "1000";
					txtFreq[i].Location = new System.Drawing.Point(50, y);
					txtFreq[i].Size = new System.Drawing.Size(70, 20);
					this.Controls.Add(txtFreq[i]);

					txtDuty[i] = new System.Windows.Forms.TextBox();
					txtDuty[i].Name = "Duty" + i.ToString();
					txtDuty[i].Text = "50";
					txtDuty[i].Location = new System.Drawing.Point(125, y);
					txtDuty[i].Size = new System.Drawing.Size(50, 20);
					this.Controls.Add(txtDuty[i]);

					Button btnSet = new System.Windows.Forms.Button();
					btnSet.Name = "Set" + i.ToString();
					btnSet.Text = "Set";
					btnSet.Tag = i;
					btnSet.Location = new System.Drawing.Point(180, y - 1);
					btnSet.Size = new System.Drawing.Size(50, 23);
					btnSet.Click += new System.EventHandler(this.SetPWMValue);
					this.Controls.Add(btnSet);

					ckStart[i] = new System.Windows.Forms.CheckBox();
					ckStart[i].Name = "Start" + i.ToString();
					ckStart[i].Text = "Start";
					ckStart[i].Tag = i;
					ckStart[i].Location = new System.Drawing.Point(240, y);
					ckStart[i].Size = new System.Drawing.Size(60, 22);
					ckStart[i].Click += new System.EventHandler(this.StartPWM);
					this.Controls.Add(ckStart[i]);

					lbState[i] = new System.Windows.Forms.Label();
					lbState[i].Name = "State" + i.ToString();
					lbState[i].Location = new System.Drawing.Point(305, y + 2);
					lbState[i].Size = new System.Drawing.Size(200, 20);
					this.Controls.Add(lbState[i]);
				}
			}
			catch(Exception e)
			{
				EventCenter.Raise(e.Message, "InitPWM failed ");
			}
		}

		private void Initfrm88W(short slot)
		{
			short ret = -1;
			slotIndex = slot;
			activated = false;
			// Init returns 0 on success; any other value leaves the text boxes empty and activated
			// false, so the timer never starts and the card is not polled.
			ret = pac8088W.Init(slotIndex);
			if (ret == 0)
			{
				// Versions are shown as four hex digits, e.g. 0x0102 as "0102".
				txtLibVer.Text = string.Format("{0:X4}", pac8088W.LibVersion());
				txtSlot.Text = slotIndex.ToString();
				txtFirmware.Text = string.Format("{0:X4}", pac8088W.FirmwareVersion(slotIndex));
				activated = true;
			}
		}

		private void SetPWMValue(object sender, EventArgs e)
		{
			// Tag holds a boxed int, converted to the short channel index the library takes.
			short i = Convert.ToInt16(((Button)sender).Tag);
			// Frequency in Hz and duty in percent are read as base-10 text.
			pac8088W.SetPWM(slotIndex, i, Convert.ToInt32(txtFreq[i].Text), Convert.ToSingle(txtDuty[i].Text));
		}

		private void StartPWM(object sender, EventArgs e)
		{
			short i = Convert.ToInt16(((CheckBox)sender).Tag);
			// Click fires after the check box has toggled, so Checked is already the new state:
			// checked sends 1 to start, unchecked sends 0 to stop.
			pac8088W.SetStart(slotIndex, i, ckStart[i].Checked ? 1 : 0);
		}

		private void frmI8088W_Load(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;
			// Load runs after the constructor, so activated already reflects this card's Init
			// result.
			if (activated)
			{
				timer1.Interval = 100;
				timer1.Enabled = true;
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			int freq = 0;
			float duty = 0;
			int run = 0;
			// freq, duty and run are overwritten by each ReadPWM call; a channel reading 1000, 50
			// and 1 shows "1000 Hz, 50 %, Run", and any run other than 1 shows Stop.
			for (short i = 0; i < gIO.module.pwmCh; i++)
			{
				pac8088W.ReadPWM(slotIndex, i, ref freq, ref duty, ref run);
				lbState[i].Text = string.Format("{0} Hz, {1} %, {2}", freq, duty, (run == 1) ? "Run" : "Stop");
			}
		}

		private void frmI8088W_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Stops polling so that no tick touches the card after the window closes.
			timer1.Enabled = false;
		}
	}
}
