/*
 * Checks IniFile's read, write, delete and comment toggling directly on a temporary file. It also
 * checks the small rules of IniSetting, LocalUtilities and MultiColumnSorter that the main window
 * depends on. Each test writes its own lines through Open and disposes the IniFile it gets. The
 * temporary file is deleted when the test ends.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IniFileEditor.Data;
using Xunit;

namespace IniFileEditor.Tests {
    /// <summary>
    /// IniFile through the kernel32 stand-in, and the rules of IniSetting, LocalUtilities and
    /// MultiColumnSorter that the editor rests on.
    /// </summary>
    public class IniFileTests : IDisposable {
        readonly string _filePath = Path.GetTempFileName();

        public void Dispose() {
            File.Delete(_filePath);
        }

        /// <summary>
        /// The caller owns the returned IniFile and must dispose it.
        /// </summary>
        IniFile Open(params string[] lines) {
            File.WriteAllLines(_filePath, lines);
            return new IniFile(_filePath);
        }

        [Fact]
        public void Read_matches_section_and_key_without_case_and_skips_comments() {
            // The key line has spaces around the key and the value, so this expects Read to trim
            // both.
            using (IniFile iniFile = Open("[Display]", " iSize W = 1280 ", ";bShowFPS=1", "[General]", "iSize W=5")) {
                // Section and key are matched case-insensitively.
                Assert.Equal("1280", iniFile.Read(new IniSetting("display", "ISIZE W", null)));
                Assert.Equal("5", iniFile.Read(new IniSetting("General", "iSize W", null)));
                // A commented-out line is not found, either with its ';' or without it.
                Assert.Equal(string.Empty, iniFile.Read(new IniSetting("Display", ";bShowFPS", null)));
                Assert.Equal(string.Empty, iniFile.Read(new IniSetting("Display", "bShowFPS", null)));
                // A missing section gives an empty string, not null.
                Assert.Equal(string.Empty, iniFile.Read(new IniSetting("Missing", "iSize W", null)));
            }
        }

        [Fact]
        public void Write_replaces_or_adds_and_refuses_an_empty_value() {
            using (IniFile iniFile = Open("[Display]", "iSize W=1280", "", "[General]", "sLanguage=ENGLISH")) {
                iniFile.Write(new IniSetting("Display", "iSize W", "1920"));
                // A new key goes after the last key of its section, before the blank line, as the
                // expected lines show.
                iniFile.Write(new IniSetting("Display", "iSize H", "1080"));
                // A new section is added at the end of the file.
                iniFile.Write(new IniSetting("Audio", "fVolume", "0.5"));
                Assert.Equal(new[] { "[Display]", "iSize W=1920", "iSize H=1080", "", "[General]", "sLanguage=ENGLISH", "[Audio]", "fVolume=0.5" },
                             File.ReadAllLines(_filePath));
                // A value of only spaces is refused with ArgumentNullException naming "value".
                Assert.Equal("value", Assert.Throws<ArgumentNullException>(() => iniFile.Write(new IniSetting("Display", "iSize W", " "))).ParamName);
            }
        }

        [Fact]
        public void Delete_removes_the_key_line_and_keeps_the_section() {
            using (IniFile iniFile = Open("[Display]", "iSize W=1280", "[General]", "iSize W=5")) {
                // Only the General key is removed; the same key under Display stays.
                iniFile.Delete(new IniSetting("General", "iSize W", null));
                // Deleting a missing key leaves the file unchanged.
                iniFile.Delete(new IniSetting("General", "Missing", null));
                Assert.Equal(new[] { "[Display]", "iSize W=1280", "[General]" }, File.ReadAllLines(_filePath));
            }
        }

        [Fact]
        public void ToggleComment_switches_the_setting_in_its_own_section_past_blank_lines() {
            using (IniFile iniFile = Open("[General]", "bShowFPS=1", "[Display]", "", ";bShowFPS=0", "iSize W=1280")) {
                IniSetting disabled = new IniSetting("Display", ";bShowFPS", "0");
                // Toggling returns the same setting object, now enabled.
                Assert.Same(disabled, iniFile.ToggleComment(disabled));
                Assert.False(disabled.IsDisabled);
                // The section is matched case-insensitively, and the blank line after the header
                // is skipped.
                IniSetting enabled = iniFile.ToggleComment(new IniSetting("display", "iSize W", "1280"));
                Assert.Equal(";iSize W", enabled.Name);
                // General's bShowFPS stays as it was, because only the line in the setting's own
                // section changes.
                Assert.Equal(new[] { "[General]", "bShowFPS=1", "[Display]", "", "bShowFPS=0", ";iSize W=1280" }, File.ReadAllLines(_filePath));
                // No "_SAVE" file is left beside the settings.
                Assert.False(File.Exists(_filePath + "_SAVE"));
            }
            // Opening a missing file throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new IniFile(_filePath + ".missing"));
        }

        [Fact]
        public void Setting_rules_for_names_types_and_comments() {
            Assert.Equal(IniSetting.SystemType.Boolean, new IniSetting("S", "bEnabled", "1").DataType);
            // A leading ';' is ignored when the type is chosen.
            Assert.Equal(IniSetting.SystemType.Boolean, new IniSetting("S", ";bEnabled", "1").DataType);
            // The first letter is matched regardless of case, so "ISize" is Integer.
            Assert.Equal(IniSetting.SystemType.Integer, new IniSetting("S", "ISize", "1").DataType);
            Assert.Equal(IniSetting.SystemType.Float, new IniSetting("S", "fGamma", "1").DataType);
            Assert.Equal(IniSetting.SystemType.Long, new IniSetting("S", "uGrids", "1").DataType);
            Assert.Equal(IniSetting.SystemType.String, new IniSetting("S", "sName", "1").DataType);
            // Any other first letter gives String.
            Assert.Equal(IniSetting.SystemType.String, new IniSetting("S", "xName", "1").DataType);
            // A name of only ';' has no letter left, so it falls back to String.
            Assert.Equal(IniSetting.SystemType.String, new IniSetting("S", ";", "====").DataType);

            // The constructor trims section, name and value; a value of spaces becomes empty.
            IniSetting setting = new IniSetting(" Display ", " iSize W ", " ");
            Assert.Equal(new[] { "Display", "iSize W", "" }, new[] { setting.Section, setting.Name, setting.Value });
            setting.Disable();
            // Disable adds one ';' on each call, so two calls give ";;".
            setting.Disable();
            Assert.Equal(";;iSize W", setting.Name);
            Assert.True(setting.IsDisabled);
            // Enable removes every leading ';' at once.
            setting.Enable();
            Assert.Equal("iSize W", setting.Name);
            // A name of only spaces is refused.
            Assert.Throws<ArgumentNullException>(() => new IniSetting("Display", " ", "1"));

            // Leading spaces and every ';' are stripped: " ;;iSize" gives "iSize".
            Assert.Equal("iSize", IniSetting.StripCommentCharacters(" ;;iSize"));
            Assert.Equal("Display", IniSetting.StripSectionBrackets("[ Display ]"));
        }

        [Fact]
        public void Local_rules_for_sections_games_and_paths() {
            Assert.True(LocalUtilities.IsValidSection("[ Display ]"));
            // Brackets with no name inside are not a section.
            Assert.False(LocalUtilities.IsValidSection("[]"));
            // Text after the closing bracket makes the line invalid.
            Assert.False(LocalUtilities.IsValidSection("[Display] ;note"));
            Assert.False(LocalUtilities.IsValidSection("Display=1"));
            Assert.False(LocalUtilities.IsValidSection(null));

            // The game comes from the folder name, not the file name.
            Assert.Equal("Skyrim", LocalUtilities.DetectGame(@"D:\Skyrim\Oblivion.ini"));
            Assert.Equal("FalloutNV", LocalUtilities.DetectGame(@"D:\FalloutNV\Fallout.ini"));
            // A file in a drive root has no folder name, so the result is empty.
            Assert.Equal(string.Empty, LocalUtilities.DetectGame(@"D:\skyrim.ini"));

            Assert.Equal(@"C:\Games\Skyrim.ini_BACKUP", LocalUtilities.BuildBackupFilePath(@"C:\Games\Skyrim.ini"));
            // The help file is looked for beside the settings file, joined with a backslash.
            Assert.Equal(Path.GetDirectoryName(_filePath) + @"\IniHelpFile.xml", LocalUtilities.GetHelpFilePath(_filePath));
            Assert.Throws<ArgumentNullException>(() => LocalUtilities.BuildBackupFilePath(""));
        }

        [Fact]
        public void Nodes_are_found_by_name_and_one_is_highlighted_at_a_time() {
            using (TreeView treeView = new TreeView()) {
                TreeNode general = treeView.Nodes.Add("General", "常规");
                TreeNode display = general.Nodes.Add("Display", "显示");
                // Nodes are found by Name, through nested levels.
                Assert.Same(display, LocalUtilities.GetNodeByName(treeView, "Display"));
                // The node's Text is not searched.
                Assert.Null(LocalUtilities.GetNodeByName(treeView, "显示"));

                LocalUtilities.DisplayHighlightNode(general);
                // Highlighting a node resets the previously highlighted node to White, so only one
                // is highlighted at a time.
                LocalUtilities.DisplayHighlightNode(display);
                Assert.Equal(System.Drawing.Color.White, general.BackColor);
                Assert.Equal(System.Drawing.Color.PowderBlue, display.BackColor);
                // Null clears the current highlight without highlighting another node.
                LocalUtilities.DisplayHighlightNode(null);
                Assert.Equal(System.Drawing.Color.White, display.BackColor);
            }
        }

        [Fact]
        public void Rows_sort_by_key_and_value_joined() {
            MultiColumnSorter sorter = new MultiColumnSorter();
            ListViewItem a10 = new ListViewItem(new[] { "a", "10" });
            ListViewItem a9 = new ListViewItem(new[] { "a", "9" });
            ListViewItem b1 = new ListViewItem(new[] { "b", "1" });
            // Key and value are compared as text, so "10" sorts before "9" because '1' < '9'.
            Assert.True(sorter.Compare(a10, a9) < 0);
            // The key decides first: "b" sorts after "a" whatever the value.
            Assert.True(sorter.Compare(b1, a9) > 0);
            Assert.Equal(0, sorter.Compare(a9, new ListViewItem(new[] { "a", "9" })));
        }
    }
}
