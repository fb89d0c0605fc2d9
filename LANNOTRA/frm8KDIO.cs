/*
 * Shows a live panel for one digital I/O module slot, with one checkbox per output channel and one
 * label per input channel, laid out eight per row. The constructor stores the module in static
 * fields and then builds both control sets from its channel counts. Clicking a checkbox toggles
 * that channel's bit and writes the whole output word to the slot. On Load a 100 ms timer starts
 * reading outputs and inputs back into the checkboxes, hex labels and label colours; closing stops
 * it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace LANNOTRA
{
	/// <summary>
	/// Summary description for frm8KDIO.
	/// </summary>
	public class frm8KDIO : System.Windows.Forms.Form  
	{
		private System.Windows.Forms.Label lbReadDO;
		private System.Windows.Forms.Label lbDOValue;
		private System.Windows.Forms.Label lbReadDI;
		private System.Windows.Forms.Label lbDIValue;
  
		/// <summary>
		/// Static, so every instance shares the slot of the most recently constructed form.
		/// </summary>
		private static short slotIndex=0;
  
		private System.Windows.Forms.Timer timer1;
		 
		private System.Windows.Forms.CheckBox[] btnDO =null;
		private System.Windows.Forms.Label[] lbDI=null;
		/// <summary>
		/// One byte per output channel, holding 0 or 1; clicks toggle it and each timer tick
		/// replaces it.
		/// </summary>
		private byte[] doBit=null;
		/// <summary>
		/// Also static; the Init methods, the click handler and the timer all read it.
		/// </summary>
		private static CIO gIO=null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.lbReadDO = new System.Windows.Forms.Label();
			this.lbDOValue = new System.Windows.Forms.Label();
			this.lbReadDI = new System.Windows.Forms.Label();
			this.lbDIValue = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// lbReadDO
			// 
			this.lbReadDO.Location = new System.Drawing.Point(7, 9);
			this.lbReadDO.Name = "lbReadDO";
			this.lbReadDO.Size = new System.Drawing.Size(72, 20);
			this.lbReadDO.Text = "DO Value";
			// 
			// lbDOValue
			// 
			this.lbDOValue.BackColor = Color.DimGray;
			this.lbDOValue.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.lbDOValue.ForeColor = Color.White;
			this.lbDOValue.Location = new System.Drawing.Point(79, 9);
			this.lbDOValue.Name = "lbDOValue";
			this.lbDOValue.Size = new System.Drawing.Size(112, 20);
			this.lbDOValue.Text = "0";
			this.lbDOValue.TextAlign = ContentAlignment.TopCenter;
			// 
			// lbReadDI
			// 
			this.lbReadDI.Location = new System.Drawing.Point(6, 192);
			this.lbReadDI.Name = "lbReadDI";
			this.lbReadDI.Size = new System.Drawing.Size(67, 20);
			this.lbReadDI.Text = "DI Value";
			// 
			// lbDIValue
			// 
			this.lbDIValue.BackColor = Color.DimGray;
			this.lbDIValue.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.lbDIValue.ForeColor = Color.White;
			this.lbDIValue.Location = new System.Drawing.Point(79, 192);
			this.lbDIValue.Name = "lbDIValue";
			this.lbDIValue.Size = new System.Drawing.Size(112, 20);
			this.lbDIValue.Text = "0";
			this.lbDIValue.TextAlign = ContentAlignment.TopCenter;
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(587, 401);
			this.Controls.Add(this.lbReadDI);
			this.Controls.Add(this.lbDIValue);
			this.Controls.Add(this.lbReadDO);
			this.Controls.Add(this.lbDOValue);
			this.Name = "frm8KDIO";
			this.Text = "frm8KDIO";
			this.Load += new System.EventHandler(this.frm8KDIO_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frm8KDIO_Closing);
			this.ResumeLayout(false);

        }
		private System.ComponentModel.IContainer components = null;

	    public frm8KDIO(CIO io)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			
			// Must be assigned before InitDI, which reads gIO.module.doCh to choose the layout.
			gIO=io;
			slotIndex = io.slotLocate;

			this.InitDI(gIO.module.diCh);
			this.InitDO(gIO.module.doCh);
		}
		private void InitDI(int diCh)
		{
			try
			{
				int intCol = 40;
				int intWidth = 15;
				int intHight = 18;
				int intRowWidth = 25;
				int intSet = 50; 
				lbDI = new System.Windows.Forms.Label[diCh];
				int intTopSet = 220;
				if(diCh==0)
				{
					lbReadDI.Visible=false;
					lbDIValue.Visible=false;
				}
				else
				{
					// With no outputs, the DI header moves to the top and the labels start at y=40
					// instead of 220.
					if(gIO.module.doCh==0)
					{
						 intTopSet = 40;
						 lbReadDI.Location = new System.Drawing.Point(7, 9);
						 lbDIValue.Location = new System.Drawing.Point(79, 9);
					}
					for(int i = 0;i<diCh;i++)
					{
						this.lbDI[i] = new System.Windows.Forms.Label();
						this.lbDI[i].Width=intCol;
						this.lbDI[i].Height =intHight;
						this.lbDI[i].Name = "DI" + i.ToString() ; 
						this.lbDI[i].Text = "CH:" + i.ToString();
						this.lbDI[i].ForeColor = Color.White;
						this.lbDI[i].BackColor = Color.DarkGreen;
						// Channel 10 sits at x = 20 + 2*(40+15) = 130, y = intTopSet + 1*25.
						this.lbDI[i].Location = new System.Drawing.Point(20+ i%8*(lbDI[i].Width +intWidth), intTopSet + i/8*intRowWidth);
						this.Controls.Add(this.lbDI[i]);
					}
				}
			}
			catch(Exception e)
			{
				EventCenter.Raise(e.Message, "InitDI failed ");
			}
		}
		private void InitDO(int doCh)
		{
			try
			{
				int intCol = 45;
				int intWidth = 15;
				int intHight = 22;
				int intRowWidth = 28;
				
				// Arrays are allocated even for zero channels, so later code sees empty arrays
				// rather than null.
				doBit=new byte[doCh];
				btnDO = new System.Windows.Forms.CheckBox[doCh];
				if(doCh==0)
				{
					lbDOValue.Visible=false;
					lbReadDO.Visible=false;
				}
								
				else
				{
					for(int i = 0;i<doCh;i++)
					{
						btnDO[i] = new System.Windows.Forms.CheckBox();
						btnDO[i].Width= intCol;
						btnDO[i].Height = intHight;
						btnDO[i].Name = "DO" + i.ToString(); 
						btnDO[i].Text = i.ToString();
						btnDO[i].ForeColor = Color.Black ;
						// Channel 9 sits at x = 20 + 1*(45+15) = 80, y = 40 + 28 = 68.
						btnDO[i].Location = new System.Drawing.Point(20+ i%8*(btnDO[i].Width + intWidth), 40 +i/8*intRowWidth);
						btnDO[i].Click+=new System.EventHandler(this.DOButtonHandler);
						this.Controls.Add(btnDO[i]);
					}
				}
			}
			catch(Exception e)
			{
				EventCenter.Raise(e.Message,"InitDO failed ");

			}
			
		}
		private void DOButtonHandler(object sender,System.EventArgs e)
		{
			short ichno=0;

			// The channel comes from the Name "DO" plus a number, so "DO5" gives 5.
			ichno = Convert.ToInt16(((CheckBox)sender).Name.Substring(2));
			// Flips between 0 and 1, then the full array is packed and written, so every output is
			// rewritten, not only this one.
			doBit[ichno]=(byte)(1-doBit[ichno]);
			uint dval=Utility.BitToLong(doBit,gIO.module.doCh);
			Platform.i8KWriteDO(slotIndex, gIO.module.doCh, dval);

		}
		private void frm8KDIO_Load(object sender, System.EventArgs e)
		{
			timer1.Enabled =true;
			timer1.Interval=100;
		}
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			uint digital_value=0;
			uint di_val = 0;
			byte[] tmpDO=new byte[gIO.module.doCh];
			byte[] tmpDI=new byte[gIO.module.diCh];
			
			if(gIO.module.doCh>0)
			{
				// Digital Output
				digital_value = Platform.i8KReadDO(slotIndex);
				tmpDO=Utility.ToBitArray(digital_value,gIO.module.doCh);
				// Replacing doBit with the readback makes the next click toggle from the module's
				// reported output state.
				doBit=tmpDO;
				// Outputs show as eight hex digits with an h suffix; the input label below has no
				// suffix.
				lbDOValue.Text = string.Format("{0:X8}h", digital_value);
				for(int i=0;i<gIO.module.doCh;i++)
				{
					if(tmpDO[i]==1)
						btnDO[i].Checked=true;
					else 
						btnDO[i].Checked=false;
				}
			}
			// Digital Input
			if(gIO.module.diCh>0)
			{
				di_val = Platform.i8KDI(slotIndex, gIO.module.diCh);
				tmpDI=Utility.ToBitArray(di_val,gIO.module.diCh);
				lbDIValue.Text = string.Format("{0:X8}", di_val);
				for(int i=0;i<gIO.module.diCh;i++)
				{
					// A set input shows black on light green and a clear one white on black, so
					// the initial dark green lasts only until the first tick.
					if(tmpDI[i]==1)
					{
						lbDI[i].ForeColor=System.Drawing.Color.Black;
						lbDI[i].BackColor=System.Drawing.Color.FromArgb(128,255,128); 
					}
					else
					{
						lbDI[i].ForeColor=Color.White;
						lbDI[i].BackColor = Color.Black;
					}
				}
			}
		}

		private void frm8KDIO_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Stops polling so that no tick reads the module or updates controls while the form
			// closes.
			timer1.Enabled =false;
		}
	}
}
