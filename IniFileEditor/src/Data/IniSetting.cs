/*
 * Holds one section/name/value triple and the text rules shared with IniFile. A leading ';' on the
 * name marks the setting as commented out, and the first letter of the name picks its data type.
 * Section and Name are trimmed and set at construction. After that, only Enable and Disable change
 * Name, adding or removing the ';' so the object stays in step with the line IniFile rewrites.
 */
using System;
using CommonUtilities;

namespace IniFileEditor.Data {
    public class IniSetting {
        public const string IniCommentCharacter = ";";
        public IniSetting(string section, string name, string value) {
            Utilities.ThrowIfNullOrEmpty("section", section);
            Utilities.ThrowIfNullOrEmpty("name", name);
            Section = section.Trim();
            Name = name.Trim();
            // A null or whitespace value starts as the empty string, not null.
            if (string.IsNullOrWhiteSpace(value) == false) {
                Value = value.Trim();
            } else {
                Value = string.Empty;
            }
        }
        public string Section {
            get { return _section; }
            private set { _section = value; }
        }
        public string Name {
            get { return _name; }
            private set { _name = value; }
        }
        public string Value {
            get { return _value; }
            set { _value = value; }
        }
        public bool IsDisabled {
            get { return Name.Trim().StartsWith(IniCommentCharacter); }
        }
        /// <summary>
        /// Reads the type from the first letter of Name, e.g. "bEnabled" gives Boolean and "uSize"
        /// gives Long. A disabled name is read after its ';', so ";bEnabled" also gives Boolean.
        /// </summary>
        public SystemType DataType {
            get {
                string name = StripCommentCharacters(Name);
                switch (name.Substring(0, Math.Min(1, name.Length)).ToLower()) {
                    case "b":
                        return SystemType.Boolean;
                    case "i":
                        return SystemType.Integer;
                    case "f":
                        return SystemType.Float;
                    case "u":
                        return SystemType.Long;
                    case "s":
                        return SystemType.String;
                    default:
                        return SystemType.String;
                }
            }
        }
        public void Enable() {
            // Removes every ';' in the name, not only the leading one.
            Name = Name.Trim().Replace(IniCommentCharacter, string.Empty);
        }
        public void Disable() {
            // Prepends ';' even when one is already there, so calling it twice gives ";;name".
            Name = IniCommentCharacter + Name.Trim();
        }
        public static string StripCommentCharacters(string name) {
            Utilities.ThrowIfNullOrEmpty("name", name);
            // Trims whitespace first, then drops all leading ';', e.g. " ;;iSize" becomes "iSize".
            return name.Trim().TrimStart(IniCommentCharacter[0]);
        }
        public static string StripSectionBrackets(string name) {
            Utilities.ThrowIfNullOrEmpty("name", name);
            // Removes every bracket anywhere, then trims, e.g. "[ Display ]" gives "Display".
            return name.Replace("[", "").Replace("]", "").Trim();
        }
        string _section;
        string _name;
        string _value;
        public enum SystemType {
            Boolean = 1,
            Float = 2,
            Integer = 3,
            Long = 4,
            String = 5
        }
    }
}
