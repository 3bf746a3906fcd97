/*
 * Sets visual styles before any window exists, then runs the main editor form until it closes.
 */
using System;
using System.Windows.Forms;

namespace IniFileEditor {
    static class Program {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new IniFileEditor());
        }
    }
}
