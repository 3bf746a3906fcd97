/*
 * Checks the library's Utilities helpers end to end against real files, the registry, drives,
 * processes, embedded resources and Windows Forms. Each test gets a fresh instance of the class,
 * so the constructor makes an empty random folder under the temp path and Dispose deletes it with
 * everything written inside. Game is the small serializable model used by the XML, cloning and
 * extract tests. WriteFile is the only shared helper and builds nested test files under that
 * folder. One test writes to the local machine registry and removes the key afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using CommonUtilities;
using Xunit;

namespace CommonUtilities.Tests {
    /// <summary>
    /// Marked serializable because DeepClone is expected to reject types without the attribute, as
    /// the collection test shows for this test class.
    /// </summary>
    [Serializable]
    public class Game {
        public string Name { get; set; }
        public int Year { get; set; }
    }

    public class UtilitiesTests : IDisposable {
        /// <summary>
        /// The random name keeps repeated or parallel runs from sharing a folder.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public UtilitiesTests() {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose() {
            Directory.Delete(_folder, true);
        }

        string WriteFile(string relativePath, string text) {
            string filePath = Path.Combine(_folder, relativePath);
            // Creates any missing parent folders first, so a path like sub/deeper/c.txt works in
            // one call.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, text);
            return filePath;
        }

        [Fact]
        public void Guards_throw_on_null_or_empty_and_pass_values() {
            Assert.Throws<ArgumentNullException>(() => Utilities.ThrowIfNull<object>("item", null));
            // A whitespace-only string counts as empty, and the exception carries the name passed
            // in as ParamName.
            Assert.Equal("name", Assert.Throws<ArgumentNullException>(() => Utilities.ThrowIfNullOrEmpty("name", " ")).ParamName);
            // An empty collection is rejected like an empty string; the non-empty values below
            // pass silently.
            Assert.Throws<ArgumentNullException>(() => Utilities.ThrowIfNullOrEmpty("items", new List<int>()));
            Utilities.ThrowIfNull("item", new object());
            Utilities.ThrowIfNullOrEmpty("name", "x");
            Utilities.ThrowIfNullOrEmpty("items", new[] { 1 });
        }

        [Fact]
        public void Encrypt_and_decrypt_with_a_pass_key_and_build_credentials() {
            string passKey = Utilities.GenerateAPassKey("secret");
            // Key generation is deterministic: the same seed gives the same key, and a different
            // seed gives a different one.
            Assert.Equal(passKey, Utilities.GenerateAPassKey("secret"));
            Assert.NotEqual(passKey, Utilities.GenerateAPassKey("other"));
            // Non-ASCII text checks that the round trip keeps characters beyond single bytes.
            string encrypted = Utilities.Encrypt("密码 text", passKey);
            Assert.NotEqual("密码 text", encrypted);
            Assert.Equal("密码 text", Utilities.Decrypt(encrypted, passKey));

            // The password goes in encrypted with the library's own PassKey and comes back from
            // the cache in plain text.
            CredentialCache cache = Utilities.BuildCredentialCache("http://127.0.0.1/", "user", Utilities.Encrypt("pw", Utilities.PassKey), "domain");
            NetworkCredential credential = cache.GetCredential(new Uri("http://127.0.0.1/"), "Basic");
            Assert.Equal("pw", credential.Password);
            Assert.Equal("domain", credential.Domain);
        }

        [Fact]
        public void Xml_serialization_round_trips_through_file_string_and_resource() {
            Game game = new Game { Name = "Skyrim", Year = 2011 };
            string filePath = Path.Combine(_folder, "game.xml");
            Utilities.SerializeObjectToXML(game, filePath);
            Assert.Equal(2011, Utilities.DeserializeObjectFromXMLFile<Game>(filePath).Year);
            string xml = Utilities.SerializeObjectToXMLString(game);
            Assert.Contains("<Name>Skyrim</Name>", xml);
            Assert.Equal("Skyrim", Utilities.DeserializeObjectFromXMLString<Game>(xml).Name);
            // The embedded resource is read as a sequence of strings, here two game names in
            // order.
            Assert.Equal(new[] { "Skyrim", "Oblivion" }, Utilities.DeserializeFromXMLResource<string>("Tests.Games.xml"));
            // Assert.Throws matches the exact type, so a missing file must surface as a plain
            // Exception rather than FileNotFoundException.
            Assert.Throws<Exception>(() => Utilities.DeserializeObjectFromXMLFile<Game>(Path.Combine(_folder, "missing.xml")));
        }

        [Fact]
        public void Text_helpers() {
            // With false, blank lines stay as empty entries; with true, whitespace-only lines are
            // dropped and CRLF endings are split as well.
            Assert.Equal(new[] { "a", "", "b" }, Utilities.TextDataToList("a\n\nb", false));
            Assert.Equal(new[] { "a", "b" }, Utilities.TextDataToList("a\r\n \r\nb", true));
            // Text with no content gives null, not an empty list.
            Assert.Null(Utilities.TextDataToList(" ", true));
            // Letters, digits, underscore and dot survive, while the space, exclamation mark and
            // question mark are removed.
            Assert.Equal("a_b.c1", Utilities.RemoveSpecialCharacters("a_b.c 1!?"));
            // Only digits and the decimal point remain, so "v12.5kg" becomes "12.5".
            Assert.Equal("12.5", Utilities.RemoveAlphaCharacters("v12.5kg"));
            Assert.Equal("ab", Utilities.StripInvalidCharacters(" a/b\0 "));
            // A generic full name is rewritten to a short name with angle brackets; a plain name
            // passes unchanged.
            Assert.Equal("Collection<System.String>", Utilities.FormatTypeName(typeof(Collection<string>).FullName));
            Assert.Equal("System.String", Utilities.FormatTypeName("System.String"));
            Assert.Equal("abab", "ab".Repeat(2));
            Assert.Equal("---", '-'.Repeat(3));
        }

        [Fact]
        public void Number_helpers_convert_safely() {
            // The explicit invariant culture makes "1.5" parse the same way on machines whose
            // culture uses a decimal comma.
            Assert.Equal(1.5, "1.5".SafeConvertToDouble(CultureInfo.InvariantCulture));
            // Malformed or non-numeric input yields zero instead of an exception.
            Assert.Equal(0, "1.5.5".SafeConvertToDouble(CultureInfo.InvariantCulture));
            Assert.Equal(0, "abc".SafeConvertToDouble(CultureInfo.InvariantCulture));
            Assert.Equal(42, "42".SafeConvertToInt());
            Assert.Equal(0, "4x".SafeConvertToInt());
            Assert.Equal(-7, "-7".SafeConvertToLong(CultureInfo.InvariantCulture));
            // The upper bound is inclusive: 5 lies between 1 and 5, but 6 does not.
            Assert.True(5.IsBetween(1, 5));
            Assert.False(6.IsBetween(1, 5));
            Assert.True(" ".IsNullOrWhiteSpace());
            // 37.5 × 9 / 5 + 32 = 67.5 + 32 = 99.5, compared to ten decimal places.
            Assert.Equal(99.5, Utilities.ConvertCelsiusToFahrenheit(37.5), 10);
        }

        [Fact]
        public void Exception_messages_include_the_inner_one() {
            Exception exception = new Exception("outer", new InvalidOperationException("inner"));
            // Messages run outermost first, followed by each inner exception.
            Assert.Equal(new[] { "outer", "inner" }, exception.AllMessages());
            // The text form joins the messages with CRLF.
            Assert.Equal("outer\r\ninner", exception.AllMessagesTextFormat());
            // A null exception gives an empty sequence rather than throwing.
            Assert.Empty(((Exception)null).AllMessages());
        }

        [Fact]
        public void Collection_helpers() {
            List<int> items = new List<int> { 1 };
            items.AddRange(new[] { 2, 3 });
            Assert.Equal(new[] { 1, 2, 3 }, items);
            // The key is parity, and the first item per key is kept: 1 for odd and 2 for even,
            // while 3 is dropped as a second odd item.
            Assert.Equal(new[] { 1, 2 }, items.DistinctBy(i => i % 2 == 0).ToArray());
            Assert.True(((int[])null).IsNullOrEmpty());
            Assert.False(items.IsNullOrEmpty());
            Assert.Equal(items, items.ToCollection());
            // A lazy Where query converts the same way as a list.
            Assert.Equal(items, items.Where(i => true).ToCollection());
            Assert.Equal(items, items.ToObservableCollection());

            Game game = new Game { Name = "Skyrim", Year = 2011 };
            // The clone is a separate object with equal property values.
            Game clone = game.DeepClone();
            Assert.NotSame(game, clone);
            Assert.Equal("Skyrim", clone.Name);
            // The test class is not serializable, so cloning it is expected to throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => this.DeepClone());
        }

        [Fact]
        public void String_comparers_match_by_containment_and_prefix() {
            IEqualityComparer<string> contains = new ContainsEqualityComparer();
            IEqualityComparer<string> startsWith = new ContainsStartsWithEqualityComparer();
            IEqualityComparer<string> subset = new ContainsSubsetOfComparer();
            // Containment is one-way and ignores case: the first argument must contain the second.
            Assert.True(contains.Equals("Skyrim.INI", ".ini"));
            Assert.False(contains.Equals(".ini", "Skyrim.INI"));
            // The prefix comparer checks that the first argument starts with the second; the
            // subset comparer below reverses the roles.
            Assert.True(startsWith.Equals("Skyrim", "SKY"));
            Assert.False(startsWith.Equals("Sky", "Skyrim"));
            Assert.True(subset.Equals("sky", "Skyrim"));
            Assert.False(subset.Equals("Skyrim", "sky"));
            // Every non-null string gets the same hash, so hashed lookups always reach Equals.
            Assert.Equal(contains.GetHashCode("a"), contains.GetHashCode("b"));
            // This holds whichever argument order the search uses, because the two strings differ
            // only in case.
            Assert.Contains(".ICO", new[] { ".ico" }, contains);
        }

        [Fact]
        public void Assemblies_and_embedded_resources_are_found() {
            string libraryPath = typeof(Utilities).Assembly.Location;
            // AssemblyDirectory is the folder the library was loaded from.
            Assert.True(File.Exists(Path.Combine(Utilities.AssemblyDirectory, "CommonUtilities.dll")));
            // The name lookup ignores case.
            Assert.True(Utilities.AssemblyFound("commonutilities.DLL"));
            Assert.False(Utilities.AssemblyFound("Missing.dll"));
            // Returns the already loaded assembly object itself, not a fresh load.
            Assert.Same(typeof(Utilities).Assembly, Utilities.GetAssembly("CommonUtilities.dll"));
            Assert.False(Utilities.IsAssemblyInGAC("CommonUtilities.dll"));
            // The test build of the library is expected to be valid but not strongly named.
            Assert.True(Utilities.ValidateAssembly(libraryPath));
            Assert.False(Utilities.IsStronglyNamed(libraryPath));
            // A missing path surfaces as a plain Exception.
            Assert.Throws<Exception>(() => Utilities.IsStronglyNamed(Path.Combine(_folder, "missing.dll")));
            // A lower-case tail of the name is matched to the full manifest resource name.
            Assert.Equal("Tests.Games.xml", Utilities.FindEmbeddedResource("games.xml"));
            using (Stream stream = Utilities.GetResourceStream("Tests.Games.xml")) {
                Assert.Contains("Oblivion", new StreamReader(stream).ReadToEnd());
            }
        }

        [Fact]
        public void Files_and_folders_are_found_counted_and_listed() {
            // Three files of 5, 3 and 1 bytes are spread across the root, sub and sub/deeper.
            WriteFile("a.ini", "12345");
            WriteFile(Path.Combine("sub", "b.INI"), "123");
            WriteFile(Path.Combine("sub", "deeper", "c.txt"), "1");
            // The extension match ignores case and reaches into subfolders, so b.INI counts.
            Assert.True(Utilities.FileExists(_folder, ".ini"));
            Assert.False(Utilities.FileExists(_folder, ".xml"));
            Assert.Equal(2, Utilities.FindFiles(_folder, ".ini").Count);
            // The wildcard pattern returns every file in the tree.
            Assert.Equal(3, Utilities.FindFiles(_folder, "*.*").Count);
            // The size sums every file below the folder: 5 + 3 + 1 = 9 bytes.
            Assert.Equal(9, Utilities.GetDirectorySize(_folder));
            Assert.Equal(3, Utilities.GetDirectoryFileCount(_folder));
            // Both sub and sub/deeper are counted, so the count is recursive.
            Assert.Equal(2, Utilities.CountSubfolders(_folder));
            Assert.True(Utilities.IsDirectory(_folder));
            Assert.False(Utilities.IsDirectory(Path.Combine(_folder, "a.ini")));
            // The check leaves no file behind, as the next line asserts.
            Assert.True(Utilities.CanCreateFile(Path.Combine(_folder, "new.tmp")));
            Assert.False(File.Exists(Path.Combine(_folder, "new.tmp")));
            // A missing parent folder makes creation fail.
            Assert.False(Utilities.CanCreateFile(Path.Combine(_folder, "missing", "new.tmp")));
            // An existing file reports as creatable and keeps its content, which is checked next.
            Assert.True(Utilities.CanCreateFile(Path.Combine(_folder, "a.ini")));
            Assert.Equal("12345", File.ReadAllText(Path.Combine(_folder, "a.ini")));

            TreeNode root = Utilities.ListDirectory(_folder);
            // Folders come before files within each node.
            Assert.Equal(new[] { "sub", "a.ini" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Child nodes are keyed by their folder name.
            TreeNode sub = root.Nodes["sub"];
            Assert.Equal(new[] { "deeper", "b.INI" }, sub.Nodes.Cast<TreeNode>().Select(n => n.Text));
        }

        [Fact]
        public void Drives_are_listed_with_free_space() {
            List<string> drives = Utilities.GetAvailableDriveList();
            Assert.NotEmpty(drives);
            Assert.True(Utilities.GetDriveAvailableFreeSpace(drives[0]) > 0);
            // An unknown drive name gives zero free space instead of throwing.
            Assert.Equal(0, Utilities.GetDriveAvailableFreeSpace("no such drive"));
            // Every drive returned is a CD-ROM drive; an empty list also passes.
            Assert.All(Utilities.GetAllcdRomDrives(), d => Assert.Equal(DriveType.CDRom, d.DriveType));
            // The status of an unknown drive is null.
            Assert.Null(Utilities.GetDriveStatus("no such drive"));
        }

        [Fact]
        public void Processes_counters_and_installed_applications() {
            using (Process current = Process.GetCurrentProcess()) {
                // The lookup uses the process name without an extension, as Process exposes it.
                Assert.Equal(current.Id, Utilities.FindProcess(current.ProcessName).Id);
            }
            // No match gives null.
            Assert.Null(Utilities.FindProcess("no-such-process"));
            Assert.Equal(Environment.UserName == "root", Utilities.IsUserAdministrator());

            bool gotError;
            Assert.True(Utilities.PerformanceCounterExists("Processor", "% Processor Time", out gotError));
            // A missing counter returns false without setting the error flag, so gotError marks
            // failures other than plain absence.
            Assert.False(Utilities.PerformanceCounterExists("Processor", "No Such Counter", out gotError));
            Assert.False(gotError);
            // An unknown instance name yields null.
            Assert.Null(Utilities.GetPerformanceCounter("Processor", "% Processor Time", "no such instance"));
            using (PerformanceCounter counter = new PerformanceCounter("Processor", "% Processor Time", "_Total")) {
                // The first read of a rate counter can be zero, so the test only requires a
                // non-negative value.
                Assert.True(Utilities.SafePerformanceCounterGet(counter) >= 0);
            }

            // A fake uninstall entry with only DisplayName is written, so the missing version
            // shows the fallback text.
            string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CommonUtilitiesTest";
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyPath)) {
                key.SetValue("DisplayName", "Test Application");
            }
            // The finally block removes the key even when the lookup or an assertion fails.
            try {
                // Single also asserts that the entry appears exactly once.
                Utilities.InstalledApp app = Utilities.GetInstalledApplicationTitles().Single(a => a.DisplayName == "Test Application");
                Assert.Equal("N\\A", app.DisplayVersion);
            } finally {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(keyPath);
            }
        }

        [Fact]
        public void Bitmaps_and_icons_are_made_from_streams_files_and_resources() {
            // The resource name resolves to a 32 by 32 picture.
            Bitmap resource = Utilities.GetBitmapFromResource("Tests.FileNotFound.png");
            Assert.Equal(new Size(32, 32), resource.Size);
            string imagePath = Path.Combine(_folder, "wide.png");
            // The image is not square, 32 wide and 16 high, so any change in its proportions would
            // show.
            using (Bitmap wide = new Bitmap(32, 16)) {
                wide.Save(imagePath, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Loading from bytes keeps the original dimensions.
            Assert.Equal(new Size(32, 16), Utilities.GetBitMapfromMemoryStream(File.ReadAllBytes(imagePath)).Size);

            string iconPath = Path.Combine(_folder, "wide.ico");
            // Returns true once the icon file is written at size 16.
            Assert.True(Utilities.ConvertImageToIcon(imagePath, iconPath, 16));
            byte[] icon = File.ReadAllBytes(iconPath);
            Assert.Equal(new byte[] { 0, 0, 1, 0, 1, 0, 16, 16 }, icon.Take(8));
            using (Stream input = File.OpenRead(imagePath)) {
                MemoryStream output = new MemoryStream();
                // The stream overload writes into the memory stream and reports success.
                Assert.True(Utilities.ConvertImageToIcon(input, output, 16, true));
                Assert.Equal(new byte[] { 16, 8 }, output.ToArray().Skip(6).Take(2));
            }
        }

        [Fact]
        public void Colours_are_read_from_html_and_named() {
            Color red = Utilities.HTMLColorValueToColor("#FF0000");
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), red.ToArgb());
            // Found by token: under Mono a direct call, or a look over all methods, makes the
            // runtime read the WPF overloads, which it cannot load.
            System.Reflection.MethodBase knownColorName = null;
            // Walks method tokens upward until the GetKnownColorName overload taking a Color
            // resolves; tokens that fail to resolve with FileNotFoundException are skipped.
            for (int token = 0x06000001; knownColorName == null; token++) {
                try {
                    System.Reflection.MethodBase method = typeof(Utilities).Module.ResolveMethod(token);
                    if (method.Name == "GetKnownColorName" && method.GetParameters()[0].ParameterType == typeof(Color)) {
                        knownColorName = method;
                    }
                } catch (FileNotFoundException) {
                }
            }
            // A known colour returns its name, and any other colour gives an empty string.
            Assert.Equal("Red", knownColorName.Invoke(null, new object[] { red }));
            Assert.Equal(string.Empty, knownColorName.Invoke(null, new object[] { Color.FromArgb(1, 2, 3) }));
        }

        [Fact]
        public void Windows_forms_helpers() {
            // An empty filter list is rejected before any dialog opens.
            Assert.Throws<ArgumentNullException>(() => Utilities.BrowseForFilePath(_folder, new List<string>()));
            // Each dialog is cancelled by a timer that closes it once it shows.
            using (Timer timer = new Timer { Interval = 500 }) {
                // The 500 ms timer fires on the UI thread while the modal dialog pumps messages.
                timer.Tick += (sender, e) => {
                    // ToList copies the open forms first, because closing a form changes the
                    // collection during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) {
                        form.Close();
                    }
                };
                timer.Start();
                // A cancelled dialog returns an empty string.
                Assert.Equal(string.Empty, Utilities.BrowseForFilePath(_folder, new List<string> { "INI (*.ini)|*.ini" }));
                Assert.Equal(string.Empty, Utilities.BrowseForFolder(_folder));
            }

            int clicks = 0;
            // The handler is wired to Click, so PerformClick raises it exactly once.
            MenuItem menuItem = Utilities.BuildMenuItem("打开", 2, (sender, e) => clicks++);
            menuItem.PerformClick();
            Assert.Equal("打开", menuItem.Text);
            Assert.Equal(1, clicks);

            using (ListView listView = new ListView()) {
                listView.DoubleBuffer();
                // DoubleBuffered is protected on Control, so the test reads it through reflection.
                Assert.True((bool)typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(listView));
            }
        }

        [Fact]
        public void Excel_extract_is_written_tab_separated() {
            string filePath = Path.Combine(_folder, "extract.txt");
            // The second game has a null Name.
            Utilities.BuildExcelExtract(new[] { new Game { Name = "Skyrim", Year = 2011 }, new Game { Year = 2006 } }, filePath);
            // The header row holds the property names in upper case; every field, the last
            // included, ends with a tab, and the null Name becomes an empty field.
            Assert.Equal(new[] { "NAME\tYEAR\t", "Skyrim\t2011\t", "\t2006\t" }, File.ReadAllLines(filePath));
            // A whitespace-only path is rejected with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Utilities.BuildExcelExtract(new[] { 1 }, " "));
        }
    }
}
