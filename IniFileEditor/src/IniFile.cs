/*
 * Edits one settings file on disk in two ways. Reads, writes and deletes go through the Windows
 * profile-string API. Switching a setting on or off rewrites the file's lines directly. Every call
 * reopens the file by the path checked in the constructor, so nothing is cached between calls. The
 * rewrite reads all lines and changes at most one. It then copies the file to a _SAVE neighbour
 * and writes, restoring from that copy on failure or deleting it on success. IniSetting supplies
 * the section, name and comment rules that both ways rely on.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using IniFileEditor.Data;
using CommonUtilities;
namespace IniFileEditor {
    public class IniFile : IDisposable {
        /// <summary>
        /// Set once. Every API call and both backup paths are built from it.
        /// </summary>
        readonly string _filePath;
        public string IniFilePath {
            get { return _filePath; }
        }
        /// <summary>
        /// Copies at most size minus one characters plus a terminator into retVal and returns the
        /// count copied. A missing section or key yields the supplied default.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern int GetPrivateProfileString(string section,
                                                  string name,
                                                  string value,
                                                  StringBuilder retVal,
                                                  int size,
                                                  string filePath);
        /// <summary>
        /// Passing a null value removes the key instead of writing it, which is what Delete relies
        /// on.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern long WritePrivateProfileString(string section,
                                                     string name,
                                                     string value,
                                                     string filePath);
        public IniFile(string filePath) {
            // This is the only existence check. The later methods use the path as given.
            if (string.IsNullOrWhiteSpace(filePath) || File.Exists(filePath) == false) {
                throw new ArgumentException(string.Format("参数 filePath 为空或者未找到: {0}",
                                                           filePath));
            }
            _filePath = filePath;
        }
        /// <summary>
        /// Returns the raw value text. A missing section or key gives the empty default, so it
        /// cannot be told apart from a key set to nothing. With a 256-character buffer, values
        /// longer than 255 characters come back cut short.
        /// </summary>
        public string Read(IniSetting iniSetting) {
            Utilities.ThrowIfNullOrEmpty("section", iniSetting.Section);
            Utilities.ThrowIfNullOrEmpty("name", iniSetting.Name);
            StringBuilder buffer = new StringBuilder(256);
            string defaultValue = string.Empty;
            GetPrivateProfileString(iniSetting.Section,
                                    iniSetting.Name,
                                    defaultValue,
                                    buffer,
                                    256,
                                    _filePath);
            return buffer.ToString();
        }
        /// <summary>
        /// Value must be non-empty, so a key cannot be blanked here. The API adds the section or
        /// key when absent and replaces the value otherwise.
        /// </summary>
        public void Write(IniSetting iniSetting) {
            Utilities.ThrowIfNullOrEmpty("section", iniSetting.Section);
            Utilities.ThrowIfNullOrEmpty("name", iniSetting.Name);
            Utilities.ThrowIfNullOrEmpty("value", iniSetting.Value);
            WritePrivateProfileString(iniSetting.Section,
                                      iniSetting.Name,
                                      iniSetting.Value,
                                      _filePath);
        }
        /// <summary>
        /// Passes null as the value, so the API removes the whole key line while the section header
        /// stays.
        /// </summary>
        public void Delete(IniSetting iniSetting) {
            Utilities.ThrowIfNullOrEmpty("section", iniSetting.Section);
            Utilities.ThrowIfNullOrEmpty("name", iniSetting.Name);
            WritePrivateProfileString(iniSetting.Section,
                                      iniSetting.Name,
                                      null,
                                      _filePath);
        }
        /// <summary>
        /// Flips one setting between active and commented-out by editing the file text, because the
        /// profile API treats a line starting with ';' as a comment and cannot address it. The
        /// passed setting is changed in place by Enable or Disable and also returned, so callers
        /// see its new Name.
        /// </summary>
        public IniSetting ToggleComment(IniSetting iniSetting) {
            Utilities.ThrowIfNull("iniSetting", iniSetting);
            Utilities.ThrowIfNullOrEmpty("iniSetting.Section", iniSetting.Section);
            Utilities.ThrowIfNullOrEmpty("iniSetting.Name", iniSetting.Name);
            int lineCount = 0;
            bool sectionFound = false;
            bool foundInFile = false;
            bool writeSucceeded = true;
            string[] fileLines = File.ReadAllLines(_filePath);
            if (fileLines.IsNullOrEmpty() == false) {
                foreach (var line in fileLines) {
                    // Each section header resets the match flag, so only lines between the wanted
                    // header and the next one are tested. Section names compare
                    // case-insensitively, e.g. "[display]" matches Section "Display".
                    if (LocalUtilities.IsValidSection(line)) {
                        sectionFound = IniSetting.StripSectionBrackets(line)
                                                 .ToLower()
                                                 .Equals(iniSetting.Section.ToLower());
                    }
                    if (sectionFound) {
                        // Key names are compared with leading ';' and whitespace removed on both
                        // sides, but case is kept. For example, ";iSize W=1280" matches a setting
                        // named "iSize W" or ";iSize W". Blank lines are passed over.
                        string[] keyValue = line.Split(new[] { '=' });
                        if (string.IsNullOrWhiteSpace(keyValue[0]) == false) {
                            string name = IniSetting.StripCommentCharacters(keyValue[0]);
                            if (name.Equals(IniSetting.StripCommentCharacters(iniSetting.Name))) {
                                string newLine = string.Empty;
                                // The setting's own IsDisabled decides the direction, not the
                                // line. A disabled setting has the whole line trimmed and its
                                // leading ';' removed, e.g. ";iSize W=1280" becomes "iSize
                                // W=1280". Otherwise a single ';' is prepended.
                                if (iniSetting.IsDisabled) {
                                    newLine = IniSetting.StripCommentCharacters(line);
                                    iniSetting.Enable();
                                } else {
                                    newLine = IniSetting.IniCommentCharacter + line;
                                    iniSetting.Disable();
                                }
                                if (string.IsNullOrWhiteSpace(newLine) == false) {
                                    fileLines[lineCount] = newLine;
                                    foundInFile = true;
                                }
                                // Only the first matching line is changed. Later duplicates in the
                                // section stay as they were.
                                break;
                            }
                        }
                    }
                    lineCount++;
                }
                // The file is rewritten only when a line changed. The _SAVE copy exists for the
                // duration so a failed write can be rolled back.
                if (foundInFile == true) {
                    CreateEmergencyBackup();
                    try {
                        File.WriteAllLines(_filePath, fileLines);
                    } catch (Exception exception) {
                        // On a failed write the copy is put back, the error is shown and the _SAVE
                        // file is left in place. The setting is flipped back to match the file.
                        writeSucceeded = false;
                        RestoreEmergencyBackup();
                        if (iniSetting.IsDisabled) {
                            iniSetting.Enable();
                        } else {
                            iniSetting.Disable();
                        }
                        MessageBox.Show(string.Format("ToggleComment()时遇到错误：\r\n {0}", exception.Message),
                                        "禁止时遇到错误",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Hand);
                    }
                    if (writeSucceeded == true) {
                        RemoveEmergencyBackup();
                    }
                } else {
                    // No matching line means no write and no backup, and the setting is returned
                    // unchanged.
                    MessageBox.Show("ToggleComment()时遇到错误，没有任何更新。", "禁止时遇到错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            return iniSetting;
        }
        /// <summary>
        /// Overwrites any earlier _SAVE copy, so only the state just before the current write is
        /// kept.
        /// </summary>
        void CreateEmergencyBackup() {
            File.Copy(_filePath, _filePath + "_SAVE", true);
        }
        void RestoreEmergencyBackup() {
            // Does nothing when the copy is missing.
            if (File.Exists(_filePath + "_SAVE") == true) {
                File.Copy(_filePath + "_SAVE", _filePath, true);
            }
        }
        void RemoveEmergencyBackup() {
            if (File.Exists(_filePath) == true) {
                // File.Delete does not throw when the _SAVE file is absent.
                File.Delete(_filePath + "_SAVE");
            }
        }
        #region IDisposable implementation
        /// <summary>
        /// Nothing to release, because every call above opens and closes the file itself.
        /// </summary>
        public void Dispose() {
        }
        #endregion
    }
}
