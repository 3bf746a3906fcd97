/*
 * Static helpers for the editor's forms. They build the help and backup paths from a settings file
 * path, recognise section headers and the game a path belongs to, and find and highlight tree
 * nodes. They also show message boxes and start Notepad or Explorer. The only state is the
 * remembered highlighted node, which DisplayHighlightNode swaps on every call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using CommonUtilities;
namespace IniFileEditor {
    public static class LocalUtilities {
        /// <summary>
        /// Name of Help file
        /// </summary>
        const string HelpFileName = @"\IniHelpFile.xml";
        public static string GetHelpFilePath(string filePath) {
            Utilities.ThrowIfNullOrEmpty("filePath", filePath);
            // Puts the help file beside the settings file, e.g. "C:\Games\Skyrim.ini" gives
            // "C:\Games\IniHelpFile.xml".
            return Path.GetDirectoryName(filePath) + HelpFileName;
        }
        public static string BuildBackupFilePath(string filePath) {
            Utilities.ThrowIfNullOrEmpty("filePath", filePath);
            string backupFilePath = string.Empty;
            if (string.IsNullOrEmpty(filePath) == false) {
                // Appends _BACKUP, e.g. "Skyrim.ini" becomes "Skyrim.ini_BACKUP". The suffix
                // differs from the _SAVE copy IniFile makes while toggling, so the two files never
                // collide.
                backupFilePath = filePath + "_BACKUP";
            }
            return backupFilePath;
        }
        public static void ShowCreateBackUpMessage() {
            MessageBox.Show("未检测到备份文件！\n\r\n\r请先备份文件再进行操作。\n\r\n\r点击“创建备份”按钮。",
                            "需要备份文件",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
        }
        public static void LogErrorMessage(string message) {
            MessageBox.Show(message, "Ach du lieben!!!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public static bool IsValidSection(string section) {
            bool isValidSection = false;
            if (string.IsNullOrWhiteSpace(section) == false) {
                // Spaces are removed before testing, so "[ Display ]" counts. The length check
                // needs at least one character between the brackets, rejecting "[]". A line with
                // text after the bracket, such as "[Display] ;note", fails.
                section = section.Replace(" ", "");
                if (section.Length > 2) {
                    if (section.StartsWith("[") && section.EndsWith("]")) {
                        isValidSection = true;
                    }
                }
            }
            return isValidSection;
        }
        public static string DetectGame(string filePath) {
            string game = string.Empty;
            // Tests names in a fixed order with case-sensitive Contains anywhere in the path, so
            // the first hit wins. For example, "D:\Skyrim\Oblivion.ini" gives Skyrim. With no hit
            // the result is the empty string.
            if (string.IsNullOrWhiteSpace(filePath) == false) {
                if (filePath.Contains("Skyrim")) {
                    game = "Skyrim";
                } else if (filePath.Contains("Fallout3")) {
                    game = "Fallout3";
                } else if (filePath.Contains("FalloutNV")) {
                    game = "FalloutNV";
                } else if (filePath.Contains("Oblivion")) {
                    game = "Oblivion";
                }
            }
            return game;
        }

        /// <summary>
        /// treeView.Nodes.Find(string searchText, bool searchAllChildren);
        /// returns an array
        /// http://social.msdn.microsoft.com/Forums/en/csharpgeneral/thread/a5c386d1-2166-43fa-8c13-b8bd3e051b85
        /// </summary>
        /// <param name="treeView">the TreeView to search</param>
        /// <param name="name">the node name to find</param>
        /// <returns>TreeNode</returns>
        public static TreeNode GetNodeByName(TreeView treeView, string name) {
            Utilities.ThrowIfNull("treeView", treeView);
            Utilities.ThrowIfNullOrEmpty("name", name);
            TreeNode[] result = null;
            if (treeView.Nodes != null) {
                // Find matches the node's Name key, not its displayed Text, and searches every
                // level. With duplicates the first found is returned, and no match gives null.
                result = treeView.Nodes.Find(name, true);
            }
            return (result == null || result.Length <= 0) ? null : result[0];
        }

        /// <summary>
        /// http://www.daniweb.com/software-development/csharp/threads/121907/treeview-highlighting-node
        /// </summary>
        /// <param name="treeNode">the TreeNode to reset</param>
        public static void DisplayNormalNode(TreeNode treeNode) {
            if (treeNode != null) {
                // Resets to plain white rather than to the tree's own BackColor. A null node is
                // ignored.
                treeNode.BackColor = Color.White;
            }
        }
        /// <summary>
        /// http://www.daniweb.com/software-development/csharp/threads/121907/treeview-highlighting-node
        /// </summary>
        /// <param name="treeNode">the node to highlight</param>
        public static void DisplayHighlightNode(TreeNode treeNode) {
            // Clears the node highlighted by the previous call first. At most one node shows
            // PowderBlue at a time across every tree using this helper, and passing null only
            // clears.
            if (_oldNode != null) {
                DisplayNormalNode(_oldNode);
            }
            if (treeNode != null) {
                treeNode.BackColor = Color.PowderBlue;
            }
            _oldNode = treeNode;
        }

        /// <summary>
        /// Opens the file in Notepad.
        /// </summary>
        /// <param name="filePath">full path to the file</param>
        public static void ViewInNotepad(string filePath) {
            // An empty path warns and returns before any process is started.
            if (string.IsNullOrEmpty(filePath)) {
                MessageBox.Show("请指定要查看的文件。", "未指定文件", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (File.Exists(filePath)) {
                // Quoting the path keeps folders with spaces as one argument to Notepad.
                ProcessStartInfo startInfo = new ProcessStartInfo {
                                                                      FileName  = "notepad.exe",
                                                                      Arguments = "\"" + filePath + "\""
                                                                  };
                Process.Start(startInfo);
            } else {
                MessageBox.Show(string.Format("无法找到文件：\n\r\n\r{0}", filePath),
                                "文件未找到",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// http://stackoverflow.com/questions/3595681/how-to-open-explorer-on-a-given-path
        /// </summary>
        /// <param name="filePath">full path to open</param>
        public static void LaunchExplorer(string filePath) {
            // The /e, switch opens an Explorer window on the quoted path. Unlike ViewInNotepad,
            // the path is not checked first.
            ProcessStartInfo startInfo = new ProcessStartInfo {
                                                                  FileName = "explorer.exe",
                                                                  Arguments = string.Format("/e,\"{0}\"", filePath)
                                                              };
            Process.Start(startInfo);
        }
        /// <summary>
        /// Static, so the highlight memory is shared by the whole process and outlives any one tree
        /// view.
        /// </summary>
        static TreeNode _oldNode = null;
    }
}
