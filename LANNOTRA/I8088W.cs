/*
 * Shows a modal form for one I/O module, titled with the module ID and slot, and reports any
 * failure through EventCenter instead of throwing.
 */
using System;
using IOModule;


namespace LANNOTRA{
    public class I8088W : IPlugin {
        public void Execute(CIO io, bool ifOffline) {
            try {
                frmI8088W frm = new frmI8088W(io);
                frm.Text = io.module.ID + "====Slot[" + io.slotLocate + "]";
                // Blocks until the form closes; the result changes nothing, since the form is
                // disposed either way.
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK) { }
                frm.Dispose();
            }
            catch (Exception ex) {
                EventCenter.Raise(io.module.ID + " Load Form Failed", ex.Message);
            }
        }
    }
}
