/*
 * Drives the main window the way a user would: controls are found by their designer names, and
 * buttons are pressed with PerformClick against a seven-line settings file in a fresh temporary
 * folder. xUnit builds a new instance for each test, so every test starts from the same file and
 * an empty form. Choose covers the load, backup and selection steps that every editing test needs.
 * Launch swaps PATH so that the programs the window starts are small recorder scripts. The tests
 * then check the launched argument instead of opening a real window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The forms and the highlighted node of LocalUtilities are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IniFileEditor.Tests {
    /// <summary>
    /// The editor's jobs through its main window, shown as Program creates it. No test reaches a
    /// message box or a file dialog.
    /// </summary>
    public class IniFileEditorTests : IDisposable {
        /// <summary>
        /// The file sits in a folder named Skyrim, because the game is detected from the folder
        /// name (see DetectGame in IniFileTests), and that folder sits under a random folder of its
        /// own.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Skyrim");
        readonly string _filePath;
        readonly IniFileEditor _form = new IniFileEditor();

        public IniFileEditorTests() {
            Directory.CreateDirectory(_folder);
            _filePath = Path.Combine(_folder, "Skyrim.ini");
            // The sample has two sections, a disabled setting, a blank line and keys containing
            // spaces, so that every edit path meets these cases.
            File.WriteAllLines(_filePath, new[] { "[General]", "sLanguage=CHINESE", "[Display]", "iSize W=1280", ";bShowFPS=0", "", "bFull Screen=1" });
            // PerformClick raises Click only on a button that can be selected, and that requires
            // the form to be shown.
            _form.Show();
        }

        public void Dispose() {
            _form.Dispose();
            // The random parent folder is deleted, not only Skyrim, so nothing is left in the
            // temporary folder.
            Directory.Delete(Path.GetDirectoryName(_folder), true);
        }

        /// <summary>
        /// Searches nested controls by Name; Single throws unless exactly one control matches.
        /// </summary>
        T Find<T>(string name) where T : Control {
            return (T)_form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Each row becomes its cells joined by '|', in display order, for example "iSize
        /// W|1280|Integer".
        /// </summary>
        string[] Rows() {
            return Find<ListView>("listViewSettings").Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        }

        /// <summary>
        /// Loads the file, makes its backup and chooses the section and, where given, the setting.
        /// </summary>
        void Choose(string section, string name = null) {
            _form.LoadIniFile(_filePath);
            // The backup must exist, because ChangeIniFile changes nothing without it.
            Find<Button>("buttonBackup").PerformClick();
            TreeView treeView = Find<TreeView>("treeViewSections");
            // Setting SelectedNode raises AfterSelect, which fills the list for that section.
            treeView.SelectedNode = treeView.Nodes[section];
            if (name != null) {
                // Selecting the item raises SelectedIndexChanged, which reads the value into the
                // text box.
                Find<ListView>("listViewSettings").Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
            }
        }

        [Fact]
        public void Starts_with_no_file_loaded() {
            Assert.Equal("INI 文件编辑器", _form.Text);
            Assert.Empty(Find<TreeView>("treeViewSections").Nodes);
            Assert.Empty(Rows());
        }

        [Fact]
        public void Loading_a_file_shows_its_sections_path_and_game() {
            _form.LoadIniFile(_filePath);
            Assert.Equal(new[] { "General", "Display" }, Find<TreeView>("treeViewSections").Nodes.Cast<TreeNode>().Select(n => n.Name));
            Assert.Equal("文件：" + _filePath, Find<Label>("labelFilePath").Text);
            Assert.Equal("游戏：Skyrim", Find<Label>("labelGame").Text);
        }

        [Fact]
        public void A_chosen_section_lists_its_settings_sorted_with_types_and_stays_highlighted() {
            Choose("Display");
            // The type comes from the name's first letter after any ';' ('b' gives Boolean, 'i'
            // gives Integer), and the rows come out ordered by MultiColumnSorter.
            Assert.Equal(new[] { ";bShowFPS|0|Boolean", "bFull Screen|1|Boolean", "iSize W|1280|Integer" }, Rows());
            Assert.Equal(System.Drawing.Color.PowderBlue, Find<TreeView>("treeViewSections").SelectedNode.BackColor);
        }

        [Fact]
        public void A_chosen_setting_is_read_and_saved_and_its_section_chosen_again() {
            Choose("Display", "iSize W");
            TextBox textBox = Find<TextBox>("textBoxValue");
            Assert.Equal("1280", textBox.Text);
            Assert.Equal("iSize W", Find<Label>("labelSettingName").Text);
            textBox.Text = "1920";
            Find<Button>("buttonSave").PerformClick();
            Assert.Contains("iSize W=1920", File.ReadAllLines(_filePath));
            TreeNode section = Find<TreeView>("treeViewSections").SelectedNode;
            // After the save the file is reloaded, and the section is chosen again by name.
            Assert.Equal("Display", section.Name);
            Assert.Equal(System.Drawing.Color.PowderBlue, section.BackColor);
            Assert.Contains("iSize W|1920|Integer", Rows());
        }

        [Fact]
        public void A_chosen_setting_is_deleted() {
            Choose("Display", "bFull Screen");
            Find<Button>("buttonDelete").PerformClick();
            Assert.DoesNotContain("bFull Screen=1", File.ReadAllLines(_filePath));
            Assert.Equal(new[] { ";bShowFPS|0|Boolean", "iSize W|1280|Integer" }, Rows());
        }

        [Fact]
        public void A_chosen_setting_is_enabled_and_disabled() {
            Choose("Display", ";bShowFPS");
            Find<Button>("buttonToggle").PerformClick();
            // The first toggle reloads the file and clears the selection, so the next setting must
            // be chosen again.
            Find<ListView>("listViewSettings").Items.Cast<ListViewItem>().Single(i => i.Text == "iSize W").Selected = true;
            Find<Button>("buttonToggle").PerformClick();
            // Each toggle rewrites its line in place, and the blank line is kept.
            Assert.Equal(new[] { "[General]", "sLanguage=CHINESE", "[Display]", ";iSize W=1280", "bShowFPS=0", "", "bFull Screen=1" }, File.ReadAllLines(_filePath));
            Assert.Equal(new[] { ";iSize W|1280|Integer", "bFull Screen|1|Boolean", "bShowFPS|0|Boolean" }, Rows());
        }

        [Fact]
        public void A_backup_copies_the_file() {
            _form.LoadIniFile(_filePath);
            Find<Button>("buttonBackup").PerformClick();
            // The backup path is the file path with "_BACKUP" appended.
            Assert.Equal(File.ReadAllText(_filePath), File.ReadAllText(_filePath + "_BACKUP"));
        }

        /// <summary>
        /// Puts recorders named notepad.exe and explorer.exe first on PATH, clicks the button and
        /// returns the argument the recorder was started with.
        /// </summary>
        string Launch(string button) {
            string record = Path.Combine(_folder, "launched.txt");
            foreach (string program in new[] { "notepad.exe", "explorer.exe" }) {
                // Each script writes its first argument to launched.txt beside itself.
                File.WriteAllText(Path.Combine(_folder, program), "#!/bin/sh\nprintf '%s' \"$1\" > \"$(dirname \"$0\")/launched.txt\"\n");
                Process.Start("chmod", string.Format("+x \"{0}\"", Path.Combine(_folder, program))).WaitForExit();
            }
            string path = Environment.GetEnvironmentVariable("PATH");
            // The folder goes first on PATH, so the scripts are found before any real program of
            // the same name.
            Environment.SetEnvironmentVariable("PATH", _folder + Path.PathSeparator + path);
            try {
                Find<Button>(button).PerformClick();
                // Polls for the record file for up to 100 × 50 ms, which is five seconds.
                for (int wait = 0; wait < 100 && File.Exists(record) == false; wait++) {
                    Thread.Sleep(50);
                }
                // The shell creates the file before printf writes into it, so the test waits a
                // little longer before reading.
                Thread.Sleep(50);
                return File.ReadAllText(record);
            } finally {
                // PATH is restored even when the click or the read throws.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void The_file_is_viewed_in_notepad() {
            _form.LoadIniFile(_filePath);
            Assert.Equal(_filePath, Launch("buttonNotepad"));
        }

        [Fact]
        public void The_folder_is_opened_in_explorer() {
            _form.LoadIniFile(_filePath);
            // The expected argument is "/e," followed by the folder of the file.
            Assert.Equal("/e," + _folder, Launch("buttonExplorer"));
        }

        [Fact]
        public void The_help_file_beside_the_settings_is_viewed_in_notepad() {
            File.WriteAllText(Path.Combine(_folder, "IniHelpFile.xml"), "<help/>");
            _form.LoadIniFile(_filePath);
            Assert.Equal(_folder + @"\IniHelpFile.xml", Launch("buttonHelp"));
        }
    }
}
