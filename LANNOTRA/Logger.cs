/*
 * Shows the logger form as a modal dialog and disposes it on close; any exception is reported
 * through the event center instead of propagating.
 */
using System;
using System.Windows.Forms;

namespace LANNOTRA
{
    public class Logger : IPlugin 
    {
        public void Execute(CIO io, bool ifOffline)
        {
            try
            {
                using (frm_Logger Logger = new frm_Logger())
                {
                    if (Logger.ShowDialog() == DialogResult.OK)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // The event name is the module ID joined directly to the text, with no separator.
                EventCenter.Raise(io.module.ID + "Load Form Failed", ex.Message);
            }
        }

    }
}
