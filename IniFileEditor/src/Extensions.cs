/*
 * Adds two extension helpers. One tests any sequence for emptiness. The other turns on a control's
 * double buffering through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace IniFileEditor {
    /// <summary>
    /// http://stackoverflow.com/questions/2815269/checking-if-a-c-enumerable-is-null-or-empty
    /// </summary>
    public static class Extensions {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) {
            // Null counts as empty. Otherwise only the first element is requested, so a lazy or
            // unbounded sequence is not walked, and the enumerator is disposed.
            if (source != null) {
                using (IEnumerator<T> items = source.GetEnumerator()) {
                    return items.MoveNext() == false;
                }
            } else {
                return true;
            }
        }

        /// <summary>
        /// Turns on double buffering for the control.
        /// </summary>
        /// <param name="control">the Control to run DoubleBuffer on</param>
        public static void DoubleBuffer(this Control control) {
            // Do not run this code if the app is being controlled remotely.
            if (SystemInformation.TerminalServerSession)
                return;
            // DoubleBuffered is protected on Control, so it is reached by reflection on the base
            // type. This lets the helper work for any derived control.
            PropertyInfo propertyInfo = typeof(Control).GetProperty("DoubleBuffered",
                                                                    BindingFlags.NonPublic |
                                                                    BindingFlags.Instance);
            propertyInfo.SetValue(control, true, null);

        }

    }
}
