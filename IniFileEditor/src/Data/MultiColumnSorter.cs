/*
 * Orders ListView rows by the key and value column texts joined into one string.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace IniFileEditor.Data {
    public class MultiColumnSorter : IComparer {
        public int Compare(object x, object y) {
            const int KEY = 0;
            const int VALUE = 1;
            ListViewItem listViewX = (ListViewItem)x;
            ListViewItem listViewY = (ListViewItem)y;
            // Keys "a"/"10" and "a"/"9" compare as "a10" against "a9", so "a10" sorts first.
            return String.Compare(listViewX.SubItems[KEY].Text + listViewX.SubItems[VALUE].Text,
                                  listViewY.SubItems[KEY].Text + listViewY.SubItems[VALUE].Text);
        }
    }
}
