/*
 * Opens the encoder form as a modal dialog for the given I/O slot and titles it with the module ID
 * and slot. Any exception raised while building or showing it is reported through EventCenter
 * instead of propagating.
 */
using System;
using System.Windows.Forms;
using LANNOTRA;

namespace LANNOTRA
{
    public class I8093W : IPlugin
    {
        public I8093W()
        {
        }

        #region IPlugin 成员

        public void Execute(LANNOTRA.CIO io, bool ifOffline)
        {
            try
            {
                frmI8093W frm = new frmI8093W(io);
                frm.Text = io.module.ID + "====Slot[" + io.slotLocate + "]";
                if (frm.ShowDialog() == DialogResult.OK)
                {
                }
                frm.Dispose();
            }
            catch (Exception ex)
            {
                EventCenter.Raise(io.module.ID + " Load Form Failed", ex.Message);
            }
        }

        #endregion
    }
}
