/*
 * Plugin entry that shows a modal digital I/O dialog for one module slot and reports construction
 * or display failures through EventCenter.
 */
using System;
using System.Windows.Forms;
using LANNOTRA;

namespace LANNOTRA
{
	public class I8KDIO : IPlugin
	{
		public void Execute(CIO io, bool ifOffline)
		{
            try
            {
                frm8KDIO setIO = new frm8KDIO(io);
                setIO.Text = io.module.ID + "====Slot[" + io.slotLocate + "]";
                // The dialog result is ignored, so OK and Cancel close the dialog alike.
                if (setIO.ShowDialog() == DialogResult.OK)
                {
                }
                setIO.Dispose();
            }
            catch (Exception ex)
            {
                EventCenter.Raise(io.module.ID + " Load Form Failed", ex.Message);
            }
		}
	}
}
