/*
 * The editor's main window. It loads one settings file into a tree of sections and a list of the
 * chosen section's settings, and joins the buttons to IniFile and LocalUtilities. Saving, deleting
 * and enabling or disabling a setting need the backup copy first; after each change the file is
 * loaded again and the same section chosen again by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonUtilities;
using IniFileEditor.Data;

namespace IniFileEditor {
    public partial class IniFileEditor : Form {
        public IniFileEditor() {
            InitializeComponent();
            listViewSettings.DoubleBuffer();
            listViewSettings.ListViewItemSorter = new MultiColumnSorter();
        }

        /// <summary>
        /// Reads the file's lines. A section header starts a section; a line with '=' inside a
        /// section is a setting, so a line commented out with ';' is a disabled setting.
        /// </summary>
        public void LoadIniFile(string filePath) {
            List<IniSetting> iniSettings = new List<IniSetting>();
            string section = null;
            treeViewSections.Nodes.Clear();
            foreach (string line in File.ReadAllLines(filePath)) {
                if (LocalUtilities.IsValidSection(line)) {
                    section = IniSetting.StripSectionBrackets(line);
                    treeViewSections.Nodes.Add(section, section);
                } else if (section != null && line.Contains("=")) {
                    int index = line.IndexOf('=');
                    iniSettings.Add(new IniSetting(section, line.Substring(0, index), line.Substring(index + 1)));
                }
            }
            _filePath = filePath;
            _iniSettings = iniSettings;
            ShowSection(null);
            labelFilePath.Text = "文件：" + filePath;
            labelGame.Text = "游戏：" + LocalUtilities.DetectGame(filePath);
        }

        void ReloadIniFile() {
            string section = treeViewSections.SelectedNode.Name;
            LoadIniFile(_filePath);
            treeViewSections.SelectedNode = LocalUtilities.GetNodeByName(treeViewSections, section);
        }

        /// <summary>
        /// Makes the change where the backup copy exists, otherwise asks for one and changes
        /// nothing. The file is then loaded again with the same section chosen.
        /// </summary>
        void ChangeIniFile(Action<IniFile> change) {
            try {
                if (File.Exists(LocalUtilities.BuildBackupFilePath(_filePath)) == false) {
                    LocalUtilities.ShowCreateBackUpMessage();
                } else {
                    using (IniFile iniFile = new IniFile(_filePath)) {
                        change(iniFile);
                    }
                    ReloadIniFile();
                }
            } catch (Exception exception) {
                LocalUtilities.LogErrorMessage(exception.Message);
            }
        }

        void buttonOpen_Click(object sender, EventArgs e) {
            try {
                string filePath = Utilities.BrowseForFilePath(null, new List<string> { "INI 文件 (*.ini)|*.ini", "所有文件 (*.*)|*.*" });
                if (string.IsNullOrEmpty(filePath) == false) {
                    LoadIniFile(filePath);
                }
            } catch (Exception exception) {
                LocalUtilities.LogErrorMessage(exception.Message);
            }
        }

        /// <summary>
        /// Lists the section's settings with nothing chosen; null lists none.
        /// </summary>
        void ShowSection(string section) {
            _iniSetting = null;
            labelSettingName.Text = string.Empty;
            textBoxValue.Text = string.Empty;
            listViewSettings.Items.Clear();
            foreach (IniSetting iniSetting in _iniSettings.Where(s => s.Section == section)) {
                ListViewItem item = new ListViewItem(new[] { iniSetting.Name, iniSetting.Value, iniSetting.DataType.ToString() });
                item.Tag = iniSetting;
                listViewSettings.Items.Add(item);
            }
        }

        void treeViewSections_AfterSelect(object sender, TreeViewEventArgs e) {
            LocalUtilities.DisplayHighlightNode(e.Node);
            ShowSection(e.Node.Name);
        }

        void listViewSettings_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                if (listViewSettings.SelectedItems.Count > 0) {
                    _iniSetting = (IniSetting)listViewSettings.SelectedItems[0].Tag;
                    labelSettingName.Text = _iniSetting.Name;
                    using (IniFile iniFile = new IniFile(_filePath)) {
                        textBoxValue.Text = iniFile.Read(_iniSetting);
                    }
                }
            } catch (Exception exception) {
                LocalUtilities.LogErrorMessage(exception.Message);
            }
        }

        void buttonSave_Click(object sender, EventArgs e) {
            ChangeIniFile(iniFile => {
                _iniSetting.Value = textBoxValue.Text;
                iniFile.Write(_iniSetting);
            });
        }

        void buttonDelete_Click(object sender, EventArgs e) {
            ChangeIniFile(iniFile => iniFile.Delete(_iniSetting));
        }

        void buttonToggle_Click(object sender, EventArgs e) {
            ChangeIniFile(iniFile => iniFile.ToggleComment(_iniSetting));
        }

        void buttonBackup_Click(object sender, EventArgs e) {
            try {
                File.Copy(_filePath, LocalUtilities.BuildBackupFilePath(_filePath), true);
            } catch (Exception exception) {
                LocalUtilities.LogErrorMessage(exception.Message);
            }
        }

        void buttonNotepad_Click(object sender, EventArgs e) {
            try {
                LocalUtilities.ViewInNotepad(_filePath);
            } catch (Exception exception) {
                LocalUtilities.LogErrorMessage(exception.Message);
            }
        }

        void buttonExplorer_Click(object sender, EventArgs e) {
            try {
                LocalUtilities.LaunchExplorer(Path.GetDirectoryName(_filePath));
            } catch (Exception exception) {
                LocalUtilities.LogErrorMessage(exception.Message);
            }
        }

        void buttonHelp_Click(object sender, EventArgs e) {
            try {
                LocalUtilities.ViewInNotepad(LocalUtilities.GetHelpFilePath(_filePath));
            } catch (Exception exception) {
                LocalUtilities.LogErrorMessage(exception.Message);
            }
        }

        string _filePath;
        List<IniSetting> _iniSettings = new List<IniSetting>();
        IniSetting _iniSetting;
    }
}
