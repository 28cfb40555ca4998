/*
 * Opens the frmFlussi window for the given Millewin instance without blocking the caller.
 */
using Millennium.Millewin.Contract;

namespace Elvetia.Selrivo
{
    public class FlussiGUI
    {
        public static void OpenGUI(IMillewin millewin)
        {
            frmFlussi form = new frmFlussi(millewin);
            form.Show();
        }
    }
}
