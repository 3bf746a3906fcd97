namespace CommonUtilities {
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.EnterpriseServices.Internal;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Net;
    using System.Net.Mail;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Runtime.InteropServices;
    using CommonUtilities.Properties;
    using Brush = System.Windows.Media.Brush;
    using Brushes = System.Windows.Media.Brushes;
    using Color = System.Windows.Media.Color;
    using DataGrid = System.Windows.Controls.DataGrid;
    using DataGridCell = System.Windows.Controls.DataGridCell;
    using MenuItem = System.Windows.Forms.MenuItem;
    using MessageBox = System.Windows.MessageBox;
    using PixelFormat = System.Drawing.Imaging.PixelFormat;
    using Size = System.Drawing.Size;

    /// <summary>
    /// The class is static, which is what allows it to declare the extension methods further down.
    /// Many of its methods report failures in a WPF message box and then return null, zero or an
    /// empty value rather than throwing, so callers need to check what comes back.
    /// </summary>
    public static class Utilities {

        /// <summary>
        /// Holds the native entry points used for icon extraction and handle cleanup. Icon handles
        /// from PrivateExtractIcons are released with DestroyIcon, and GDI bitmap handles from
        /// GetHbitmap are released with DeleteObject.
        /// </summary>
        private class Win32 {
            /// <summary>
            /// Fills phicon with up to nIcons icon handles drawn at the requested cx by cy size.
            /// GetHiResIcon passes one-element arrays and asks for a single icon.
            /// </summary>
            [DllImport("User32.dll", EntryPoint = "PrivateExtractIcons", CharSet = CharSet.Auto)]

            internal static extern UInt32 PrivateExtractIcons(string lpszFile, int nIconIndex, int cxIcon, int cyIcon, IntPtr[] phicon, IntPtr[] piconid, UInt32 nIcons, UInt32 flags);

            [DllImport("shell32.dll", EntryPoint = "ExtractIconEx", CharSet = CharSet.Auto)]
            internal static extern int ExtractIconEx(string stExeFileName, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, int nIcons);

            /// <summary>
            /// Releases an icon handle that was created natively; GetHiResIcon calls it once it has
            /// made a managed copy of the icon.
            /// </summary>
            [DllImport("User32.dll")]
            public static extern int DestroyIcon(IntPtr hIcon);

            /// <summary>
            /// Frees a GDI object; ResizeImageToBitMapSource uses it for the HBITMAP that
            /// GetHbitmap creates.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern bool DeleteObject(IntPtr hObject);
        }

        /// <summary>
        /// Serves as the bound for both height and width wherever GetAspectRatioDimensions is
        /// called, so resized images fit inside a 92 by 92 pixel box.
        /// </summary>
        private const int _maxHeight = 92;
        private const int _maxWidth = 67;
        /// <summary>
        /// These are the default messages used by the guard overloads that take no errorMessage
        /// argument.
        /// </summary>
        private const string ArgumentNullExceptionMessage = "Parameter cannot be null or empty";
        private const string ArgumentNullCollectionMessage = "Collection cannot be null or empty";
        /// <summary>
        /// Computed once when the type initializes, by running GenerateAPassKey on a fixed phrase.
        /// Because it is a static initializer, an exception here would surface as a
        /// TypeInitializationException the first time any member of the class is used. Text passed
        /// to BuildCredentialCache must have been produced by Encrypt with this same key.
        /// </summary>
        public static string PassKey = GenerateAPassKey("PASSKEY_PLACEHOLDER");
        /// <summary>
        /// Equals 1024 × 1024; for example, dividing a GetDirectorySize result of 5242880 by this
        /// value gives 5.
        /// </summary>
        public const int Mebibyte = 1048576;
        public const int Kibibyte = 1024;
        /// <summary>
        /// A single instance is kept so that successive GetRandomColor calls continue one
        /// pseudo-random sequence instead of reseeding on every call.
        /// </summary>
        private static Random random = new Random();
        /// <summary>
        /// A no-op action that Refresh queues on the dispatcher.
        /// </summary>
        private static Action EmptyDelegate = delegate { };

        /// <summary>
        /// CodeBase is a URI, so escaped characters such as %20 are decoded before the directory
        /// part is taken. The result is the folder of the file this assembly was loaded from.
        /// </summary>
        public static string AssemblyDirectory {
            get {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Only assemblies already loaded into the current AppDomain are considered, so an assembly
        /// on disk that has not been loaded yet reports false.
        /// </summary>
        public static bool AssemblyFound(string assemblyName) {
            bool found = false;
            ThrowIfNullOrEmpty("assemblyName", assemblyName);

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if(assemblies != null) {
                // The name is compared against the manifest module's file name after upper-casing
                // both sides, so callers pass the file name with its extension, for example
                // "Foo.dll", not the simple assembly name.
                Assembly assembly = assemblies.Where(a => a.ManifestModule.Name.ToUpper() == assemblyName.ToUpper()).FirstOrDefault();
                found = (assembly != null);
            }
            return found;
        }

        /// <summary>
        /// GetCallingAssembly resolves to the assembly whose code called this method, so the
        /// resource is looked up there and not in this library. The name must be the full manifest
        /// resource name, and a name that does not exist gives a null stream.
        /// </summary>
        public static Stream GetResourceStream(string resourcePath) {
            ThrowIfNullOrEmpty("resourcePath", resourcePath);
            return Assembly.GetCallingAssembly().GetManifestResourceStream(resourcePath);
        }

        /// <summary>
        /// Works like AssemblyFound, matching the manifest module file name with an ordinal
        /// case-insensitive comparison, but returns the loaded assembly itself, or null when none
        /// matches.
        /// </summary>
        public static Assembly GetAssembly(string assemblyName) {
            Assembly assembly = null;
            ThrowIfNullOrEmpty("assemblyName", assemblyName);

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if(assemblies != null) {
                assembly = assemblies.Where(a => a.ManifestModule.Name.Equals(assemblyName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            }
            return assembly;
        }

        /// <summary>
        /// Lets callers supply only the tail of a resource name, such as a file name. It returns
        /// the first manifest name in the calling assembly that ends with the trimmed value, or an
        /// empty string when none does; a null argument throws when Trim is called on it.
        /// </summary>
        public static string FindEmbeddedResource(string resourceName) {
            string resourcePath = string.Empty;
            string[] embeddedResources = Assembly.GetCallingAssembly().GetManifestResourceNames();
            foreach (var item in embeddedResources) {
                if (item.EndsWith(resourceName.Trim(), StringComparison.OrdinalIgnoreCase)) {
                    resourcePath = item;
                    break;
                }
            }
            return resourcePath;
        }

        /// <summary>
        /// Reports GlobalAssemblyCache only for an assembly that is already loaded; one that is not
        /// loaded yields false even if it is installed in the GAC.
        /// </summary>
        public static bool IsAssemblyInGAC(string assemblyName) {
            bool isInGAC = false;
            Assembly gacAssembly = GetAssembly(assemblyName);

            if(gacAssembly != null) {
                isInGAC = gacAssembly.GlobalAssemblyCache;
            }
            return isInGAC;
        }

        /// <summary>
        /// A path that does not exist returns true. For an existing file, the full name is read
        /// from its metadata and then resolved through the reflection-only loader, and any failure
        /// there surfaces as an exception.
        /// </summary>
        public static bool ValidateAssembly(string filePath) {
            bool isValid = true;
            if(System.IO.File.Exists(filePath)) {
                // GetAssemblyName reads only the assembly's identity and does not load the
                // assembly into the domain.
                string assemblyFQN = AssemblyName.GetAssemblyName(filePath).FullName;
                isValid = (System.Reflection.Assembly.ReflectionOnlyLoad(assemblyFQN) != null);
            }
            return isValid;
        }

        /// <summary>
        /// Checks the arguments and that the file exists before handing the path to the
        /// EnterpriseServices Publish helper for installation into the global assembly cache.
        /// </summary>
        public static void RegisterGACAssembly(string filePath) {
            ThrowIfNullOrEmpty("filePath", filePath);

            if(!File.Exists(filePath)) {
                throw new Exception(string.Format("Could not find file assembly:\r\n\r\n {0}", filePath));
            }

            // Installing into the GAC requires a strong-named assembly and usually elevated
            // rights; Publish performs the actual work.
            Publish publisher = new Publish();
            publisher.GacInstall(filePath);
        }

        /// <summary>
        /// Mirrors RegisterGACAssembly, with the same guards, but removes the assembly identified
        /// by the file path from the cache.
        /// </summary>
        public static void UninstallGACAssembly(string filePath) {
            ThrowIfNullOrEmpty("filePath", filePath);
            if(!File.Exists(filePath)) {
                throw new Exception(string.Format("Could not find file assembly:\r\n\r\n {0}", filePath));
            }

            Publish publisher = new Publish();
            publisher.GacRemove(filePath);
        }

        /// <summary>
        /// Treats the assembly as strongly named when its public key is non-empty.
        /// </summary>
        public static bool IsStronglyNamed(string filePath) {
            ThrowIfNullOrEmpty("filePath", filePath);
            if(!File.Exists(filePath)) {
                throw new Exception(string.Format("Could not find file assembly:\r\n\r\n {0}", filePath));
            }
            // LoadFile loads the file into the current AppDomain, and it stays there until the
            // domain unloads, so this check has a lasting side effect.
            return Assembly.LoadFile(filePath).GetName().GetPublicKey().Length > 0;
        }

        /// <summary>
        /// The query is a format string whose {0} placeholder receives the key, and the property
        /// with that same name is read from each result.
        /// </summary>
        public static T GetWMIValue<T>(string query, string key) {
            ThrowIfNullOrEmpty("query", query);
            ThrowIfNullOrEmpty("key", key);

            T value = default(T);
            try {
                // For example, the query "SELECT {0} FROM Win32_OperatingSystem" with the key
                // "Caption" becomes "SELECT Caption FROM Win32_OperatingSystem".
                string queryString = string.Format(query, key);
                using(ManagementObjectSearcher searcher = new ManagementObjectSearcher(queryString)) {
                    if(searcher != null) {
                        // When several objects match, each non-null value overwrites the one
                        // before, so the last result with a value is returned.
                        foreach(ManagementObject mo in searcher.Get()) {
                            object dataValue = mo.Properties[key].Value;
                            if(dataValue != null) {
                                // This is an unboxing cast, so T must match the stored type
                                // exactly; reading a UInt64 property as long throws, and that
                                // exception is swallowed below.
                                value = (T)dataValue;
                            }
                        }
                    }
                }
            }
            catch(Exception) {}
            // Any failure, whether a bad query, a missing property or a cast mismatch, leaves
            // default(T), such as 0 for numbers or null for strings.
            return value;
        }

        /// <summary>
        /// Checks whether the current Windows identity is in the built-in Administrators role.
        /// Under UAC a process that is not elevated reports false even when the user belongs to
        /// that group. Any exception also gives false.
        /// </summary>
        public static bool IsUserAdministrator() {
            bool isAdmin;
            try {
                WindowsIdentity id = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(id);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch(UnauthorizedAccessException) {
                isAdmin = false;
            }
            catch(Exception) {
                isAdmin = false;
            }
            return isAdmin;
        }

        /// <summary>
        /// Derives a key string from a passphrase that serves as both password and salt, using
        /// PasswordDeriveBytes with SHA1 and two iterations. The same passphrase always yields the
        /// same key.
        /// </summary>
        public static string GenerateAPassKey(string passphrase) {
            string plainText = passphrase;
            string saltValue = passphrase;
            string hashAlgorithm = "SHA1";
            int passwordIterations = 2;
            int keySize = 256;

            // The salt is the ASCII encoding of the passphrase itself.
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            PasswordDeriveBytes password = new PasswordDeriveBytes(plainText, saltValueBytes, hashAlgorithm, passwordIterations);
            // 256 / 11 uses integer division and gives 23, so 23 derived bytes are requested.
            byte[] keyBytes = password.GetBytes(keySize / 11);

            // Base64 of 23 bytes takes 8 groups of 4 characters, giving 32 characters. Encrypt and
            // Decrypt turn the key into UTF-8 bytes, so these 32 ASCII characters become the
            // 32-byte, 256-bit key they need.
            return Convert.ToBase64String(keyBytes);
        }

        /// <summary> Encrypt text using using Rijndael symmetric key Encryption Algorithm.
        /// Rijndael supports key lengths of 128, 192, and 256 bits and a block size of
        /// 128 bits. </summary>
        /// <param name="unencryptedText"> plain text. </param>
        /// <param name="key"> Cipher key to use for encrypting. </param>
        /// <returns> Cipher data. </returns>
        public static string Encrypt(string unencryptedText, string key) {

            // Setting Key replaces the KeySize set above with the key's real length, and it throws
            // unless the UTF-8 bytes of the key are 16, 24 or 32 bytes long. A PassKey value is
            // 32.
            RijndaelManaged rijndael = new RijndaelManaged {
                KeySize = 256,
                BlockSize = 128,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.ISO10126,
                Key = Encoding.UTF8.GetBytes(key)
            };
            // In ECB mode no IV is used, so the key alone determines how each 16-byte block is
            // encrypted.
            ICryptoTransform encryptTransform = rijndael.CreateEncryptor();
            byte[] plaintextBytes = Encoding.UTF8.GetBytes(unencryptedText);
            // TransformFinalBlock encrypts and pads the whole input in one call. ISO10126 padding
            // fills the last block with random bytes, so encrypting the same text twice can give
            // different output.
            byte[] cipherBytes = encryptTransform.TransformFinalBlock(plaintextBytes, 0, plaintextBytes.Length);

            // The cipher bytes are returned as Base64, which is the form Decrypt expects.
            return Convert.ToBase64String(cipherBytes);

        }

        /// <summary> Decrypts specified encrypted value using RIJNDAEL symmetric
        /// key algorithm. </summary>
        /// <remarks> The decrypted text value. </remarks>
        /// <param name="encryptedText"> Encrypted text value. </param>
        /// <param name="key"> Decryption key. </param>
        /// <returns> Decrypted value. </returns>
        public static string Decrypt(string encryptedText, string key) {

            // These settings must match Encrypt's exactly, including mode and padding, or
            // decryption will not reproduce the original text.
            RijndaelManaged rijndael = new RijndaelManaged {
                KeySize = 256,
                BlockSize = 128,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.ISO10126,
                Key = Encoding.UTF8.GetBytes(key)
            };
            ICryptoTransform decryptTransform = rijndael.CreateDecryptor();
            // Decodes the whole Base64 string; text that is not valid Base64 throws a
            // FormatException.
            byte[] plainTextBytes = Convert.FromBase64CharArray(encryptedText.ToCharArray(), 0, encryptedText.Length);
            // A wrong key or altered cipher text can either throw while the padding is removed or
            // return garbled bytes.
            byte[] decryptedBytes = decryptTransform.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);

            // The bytes are decoded as UTF-8, matching how Encrypt encoded the plain text.
            return Encoding.UTF8.GetString(decryptedBytes);
        }

        /// <summary>
        /// Opens an existing file in Notepad. A missing argument or a missing file is reported in a
        /// message box instead of throwing.
        /// </summary>
        public static void ViewInNotepad(string filePath) {
            if(string.IsNullOrEmpty(filePath)) {
                ShowOkMessage("Please specify a file to view.", "File Not Specified");
                return;
            }

            if(File.Exists(filePath)) {
                ProcessStartInfo startInfo = new ProcessStartInfo {
                    FileName = "notepad.exe",
                    Arguments = filePath
                };
                try {
                    Process.Start(startInfo);
                }
                catch(Exception ex) {
                    // AllMessagesTextFormat lists the exception's message followed by every inner
                    // exception's message.
                    System.Windows.MessageBox.Show(string.Format("Error: Could not launch Notepad.exe:\r\n\r\n{0}", ex.AllMessagesTextFormat()), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else {
                ShowOkMessage(string.Format("Could not find file:\n\r\n\r{0}", filePath), "File Not Found");
            }
        }

        /// <summary>
        /// Opens Explorer at its default location by passing an empty path to the overload below.
        /// </summary>
        public static void LaunchWindowsExplorer() {
            LaunchWindowsExplorer(string.Empty);
        }

        public static void LaunchWindowsExplorer(string filePath) {
            string arguments = null;
            // A null, empty or whitespace path leaves the arguments null, so Explorer starts with
            // no target.
            if(!string.IsNullOrWhiteSpace(filePath)) {
                arguments = filePath;
            }
            ProcessStartInfo startInfo = new ProcessStartInfo {
                FileName = "explorer.exe",
                Arguments = arguments
            };
            try {
                Process.Start(startInfo);
            }
            catch(Exception ex) {
                System.Windows.MessageBox.Show(string.Format("Error: Could not launch Windows Explorer:\r\n\r\n{0}", ex.Message), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Starts Internet Explorer from a fixed install path when that file exists; otherwise the
        /// URL is handed to the shell.
        /// </summary>
        public static void LaunchInternetExplorer(string url) {
            string fileLocation = @"C:\Program Files (x86)\Internet Explorer\iexplore.exe";
            if(File.Exists(fileLocation)) {
                ProcessStartInfo startInfo = new ProcessStartInfo {
                    FileName = fileLocation,
                    Arguments = url
                };
                try {
                    Process.Start(startInfo);
                }
                catch(Exception ex) {
                    System.Windows.MessageBox.Show(string.Format("Error: Could not launch Internet Explorer:\r\n\r\n{0}", ex.Message), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else {
                // With a plain string, Process.Start goes through the shell, which opens the URL
                // in the associated default program. Exceptions from this branch are not caught,
                // unlike the branch above.
                Process.Start(url);
            }
        }

        /// <summary>
        /// Ends the process by running "taskkill /f" against its PID in a hidden window, rather
        /// than calling Process.Kill.
        /// </summary>
        public static void KillProcess(Process process) {
            ThrowIfNull("process", process);
            if(process != null && !process.HasExited) {
                try {
                    using(Process taskKillProcess = new Process()) {
                        taskKillProcess.StartInfo.FileName = "taskkill";
                        taskKillProcess.StartInfo.Arguments = string.Format("/f /PID {0}", process.Id);
                        taskKillProcess.StartInfo.CreateNoWindow = true;
                        taskKillProcess.StartInfo.UseShellExecute = false;
                        taskKillProcess.Start();
                        // The call blocks until taskkill itself exits. Failures to start or run it
                        // are shown in a message box that includes the process id.
                        taskKillProcess.WaitForExit();
                    }
                }
                catch(Exception ex) {
                    System.Windows.MessageBox.Show(string.Format("Error: Error killing process:\r\n\r\n{0}\r\n\r\n{1}", process.Id, ex.AllMessagesTextFormat()), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Searches the local services for a case-insensitive match on the trimmed service name and
        /// returns null when there is none.
        /// </summary>
        public static ServiceController FindService(string serviceName) {
            ThrowIfNullOrEmpty("serviceName", serviceName);
            ServiceController serviceController = null;

            if(!string.IsNullOrWhiteSpace(serviceName)) {
                serviceName = serviceName.Trim();
                var services = ServiceController.GetServices();
                serviceController = services.Where(service => service.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            }
            return serviceController;
        }

        public static Process FindProcess(string processName) {
            ThrowIfNullOrEmpty("processName", processName);
            // GetProcessesByName expects the name without ".exe", for example "notepad". When
            // several processes match, the first one in the returned array is used.
            Process[] processes = Process.GetProcessesByName(processName);
            if(processes.Length > 0) {
                return processes[0];
            }
            return null;
        }

        /// <summary>
        /// Counts the processes that share the current process's name. When there is more than one,
        /// it tells the user and asks the running WPF or WinForms application to shut down. Callers
        /// should stop their own start-up when this returns true.
        /// </summary>
        public static bool QuitCurrentInstanceIfAlreadyRunning(string applicationName) {
            ThrowIfNullOrEmpty("applicationName", applicationName);
            bool quitCurrentInstance = false;

            using(Process proc = Process.GetCurrentProcess()) {
                // The count includes this process and any other program whose executable has the
                // same name.
                int count = Process.GetProcessesByName(proc.ProcessName).Length;
                if(count > 1) {
                    ShowOkMessage(string.Format("The \"{0}\" application is already running.", applicationName), applicationName);
                    quitCurrentInstance = true;
                    // The WPF Application is used when one exists; otherwise the WinForms message
                    // loop is asked to exit.
                    if(System.Windows.Application.Current != null) {
                        System.Windows.Application.Current.Shutdown();
                    }
                    else {
                        System.Windows.Forms.Application.Exit();
                    }
                }
            }
            return quitCurrentInstance;
        }

        /// <summary>
        /// Returns a read-only counter for the given category, counter and instance, or null. When
        /// the counter exists, the category's existing counters for the instance are searched. When
        /// it does not exist and no error occurred, a new counter is constructed directly. A
        /// missing instance or any logged error yields null.
        /// </summary>
        public static PerformanceCounter GetPerformanceCounter(string categoryName, string counterName, string processName) {
            ThrowIfNullOrEmpty("categoryName", categoryName);
            ThrowIfNullOrEmpty("counterName", counterName);
            ThrowIfNullOrEmpty("processName", processName);

            PerformanceCounter performanceCounter = null;
            bool gotError = false;
            if(PerformanceCounterExists(categoryName, counterName, out gotError)) {
                var performanceCategories = PerformanceCounterCategory.GetCategories();
                PerformanceCounterCategory category = performanceCategories.Where(c => c.CategoryName.Equals(categoryName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                // An instance that does not exist sets gotError, which skips the fallback
                // constructor below and makes the method return null.
                if(category.InstanceExists(processName)) {
                    PerformanceCounter[] counters = category.GetCounters(processName);
                    if(counters != null) {
                        // First, unlike FirstOrDefault, throws when no counter in the instance has
                        // the requested name.
                        performanceCounter = counters.Where(c => c.CounterName.Equals(counterName, StringComparison.OrdinalIgnoreCase)).First();
                    }
                }
                else {
                    gotError = true;
                }
            }

            // This path is reached when the counter was not reported as existing and no error was
            // flagged. The last constructor argument, true, opens the counter read-only.
            if(!gotError && performanceCounter == null) {
                try {
                    performanceCounter = new PerformanceCounter(categoryName, counterName, processName, true);
                }
                catch(Exception ex) {
                    gotError = true;
                    LogErrorMessage(string.Format("GetPerformanceCounter Error Message:\r\n\r\n{0}\r\n\r\ncategoryName: {1}\r\n\r\ncounterName: {2}", ex.Message, categoryName, counterName));
                }
            }
            return performanceCounter;
        }

        /// <summary>
        /// The library's CounterExists takes the counter name first and the category second.
        /// Exceptions are turned into a false result with gotError set, and the message is shown
        /// through LogErrorMessage.
        /// </summary>
        public static bool PerformanceCounterExists(string categoryName, string counterName, out bool gotError) {
            ThrowIfNullOrEmpty("categoryName", categoryName);
            ThrowIfNullOrEmpty("counterName", counterName);
            bool result = false;
            gotError = false;

            try {
                result = PerformanceCounterCategory.CounterExists(counterName, categoryName);
            }
            catch(Exception ex) {
                gotError = true;
                LogErrorMessage(string.Format("PerformanceCounterExists Error Message:\r\n\r\n{0}\r\n\r\ncategoryName: {1}\r\n\r\ncounterName: {2}", ex.Message, categoryName, counterName));
            }
            return result;
        }

        /// <summary>
        /// Returns the counter's next sample, or 0 when the counter cannot be read and throws
        /// InvalidOperationException; other exception types still propagate.
        /// </summary>
        public static double SafePerformanceCounterGet(PerformanceCounter performanceCounter) {
            ThrowIfNull("performanceCounter", performanceCounter);
            double value = 0;
            try {
                if(performanceCounter != null) {
                    value = performanceCounter.NextValue();
                }
            }
            catch(InvalidOperationException) { }

            return value;
        }



        // Generate Bitmap Image from path
        public static System.Windows.Media.Imaging.BitmapSource GenerateBitMap(string filePath) {
            // Blank or missing paths return null without showing a message; load or resize errors
            // show a message box and also return null.
            BitmapSource source = null;

            if(!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath)) {
                try {
                    // Image.FromFile keeps the file locked until the image is disposed. The using
                    // block releases it once the resized copy, which shares no data with the
                    // source, has been made.
                    using(System.Drawing.Image resultImage = System.Drawing.Image.FromFile(filePath)) {
                        source = ResizeImageToBitMapSource(resultImage);
                    }
                }
                catch(Exception ex) {
                    System.Windows.MessageBox.Show(string.Format("Error creating image: '{0}'.\r\n\r\nMessage: {1}", filePath, ex.Message), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
            return source;
        }

        public static System.Windows.Media.Imaging.BitmapSource GenerateBitMap(Stream stream) {
            BitmapSource source = null;

            // The stream is neither rewound nor disposed here, so the caller owns it and must
            // position it at the image data before the call.
            if(stream != null) {
                try {
                    using(System.Drawing.Image resultImage = System.Drawing.Image.FromStream(stream)) {
                        source = ResizeImageToBitMapSource(resultImage);
                    }
                }
                catch(Exception ex) {
                    // For most streams ToString gives only the type name, so the message
                    // identifies the kind of stream and not its source.
                    System.Windows.MessageBox.Show(string.Format("Error creating image: '{0}'.\r\n\r\nMessage: {1}", stream.ToString(), ex.Message), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
            return source;
        }

        /// <summary>
        /// Returns a frozen image for display. It tries the image file first, decoding it as an
        /// icon when it has an .ico or .icon extension and as a bitmap otherwise; with no image
        /// path it takes the application file's icon. If both fail, it scales the FileNotFound
        /// resource down to at most 92 pixels.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource GetImagefromSourceOrIcon(string applicationfilePath, string imageFilePath) {
            BitmapSource source = null;

            if(!string.IsNullOrWhiteSpace(imageFilePath)) {
                string[] iconExtensions = { ".ico", ".icon" };
                // When icon extraction returns null, for example for an unreadable .ico file, the
                // next check retries the same path as an ordinary bitmap.
                if(iconExtensions.Contains(Path.GetExtension(imageFilePath), new ContainsEqualityComparer())) {
                    source = ExtractIconFromSource(imageFilePath);
                }
                if(source == null) {
                    source = GenerateBitMap(imageFilePath);
                }
            }
            else {
                // When no image path is given, the icon is taken from the application file; a
                // missing file there gives null and so leads to the placeholder below.
                source = ExtractIconFromSource(applicationfilePath);
            }
            if(source == null) {
                source = GetBitmapSourceFromBitmap(CommonUtilities.Properties.Resources.FileNotFound);
                float width = (float)source.Width;
                float height = (float)source.Height;
                GetAspectRatioDimensions(ref height, ref width, _maxHeight);
                // The scale factors are the fitted size divided by the original size. For example,
                // a 200 by 100 placeholder fits to 92 by 46, and both factors are 0.46.
                System.Windows.Media.ScaleTransform scaleTransform = new ScaleTransform(width / source.Width, height / source.Height);
                System.Windows.Media.Imaging.TransformedBitmap transformedBitmap = new System.Windows.Media.Imaging.TransformedBitmap();
                transformedBitmap.BeginInit();
                transformedBitmap.Source = source;
                transformedBitmap.Transform = scaleTransform;
                transformedBitmap.EndInit();
                transformedBitmap.Freeze();
                source = transformedBitmap;
            }
            // Freezing makes the result read-only and usable from other threads. Calling Freeze on
            // the transformed bitmap, which is already frozen, does nothing further.
            source.Freeze();
            return source;
        }

        /// <summary>
        /// Decodes image bytes into a Bitmap that does not depend on the buffer; a null buffer
        /// throws from the MemoryStream constructor.
        /// </summary>
        public static Bitmap GetBitMapfromMemoryStream(byte[] buffer) {
            Bitmap bitmap = null;
            using(MemoryStream stream = new MemoryStream(buffer)) {
                stream.Position = 0;
                using(System.Drawing.Image img = System.Drawing.Image.FromStream(stream)) {
                    // A Bitmap read from a stream needs that stream for as long as it lives, so
                    // the pixels are copied into a new Bitmap before the stream is disposed.
                    bitmap = new Bitmap(img);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Converts a GDI+ Bitmap to a frozen WPF image by writing it out as BMP and decoding that
        /// data with BitmapImage.
        /// </summary>
        public static BitmapSource GetBitmapSourceFromBitmap(Bitmap bitmap) {
            using(MemoryStream memoryStream = new MemoryStream()) {
                bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                memoryStream.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad makes the image decode completely during EndInit, which is required
                // because the memory stream is disposed when the using block ends.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        /// <summary>
        /// Fits the image to the 92-pixel box, draws it at that size into a new Bitmap, and turns
        /// that bitmap's GDI handle into a WPF BitmapSource.
        /// </summary>
        private static BitmapSource ResizeImageToBitMapSource(System.Drawing.Image image) {
            BitmapSource bitMap = null;
            float width = image.Width;
            float height = image.Height;
            GetAspectRatioDimensions(ref height, ref width, _maxHeight);
            // The float sizes are truncated when cast to int, so a fitted width of 45.9 becomes 45
            // pixels.
            using(Bitmap newImage = ResizeImageToBitMap(image, (int)width, (int)height)) {
                IntPtr hBitmap = newImage.GetHbitmap();
                try {
                    // A null palette and an empty source rectangle take the whole bitmap, and
                    // FromWidthAndHeight asks for output at the fitted size.
                    bitMap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight((int)width, (int)height));
                }
                finally {
                    // The finally block frees the HBITMAP from GetHbitmap whether or not the
                    // conversion succeeds, so no GDI handle is left behind.
                    Win32.DeleteObject(hBitmap);
                }
            }
            return bitMap;
        }

        /// <summary>
        /// Returns a new bitmap of exactly destWidth by destHeight containing the whole source
        /// image stretched into it. The caller owns and must dispose it.
        /// </summary>
        private static Bitmap ResizeImageToBitMap(System.Drawing.Image image, int destWidth, int destHeight) {
            // The 64-bit premultiplied ARGB format keeps transparency while the image is drawn.
            Bitmap newImage = new Bitmap(destWidth, destHeight, PixelFormat.Format64bppPArgb);
            // Copying the source DPI keeps the resized image's reported physical size consistent
            // with its new pixel count.
            newImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using(Graphics graphics = Graphics.FromImage(newImage)) {
                int sourceWidth = image.Width;
                int sourceHeight = image.Height;
                int sourceX = 0;
                int sourceY = 0;
                int destX = 0;
                int destY = 0;

                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                // The whole source rectangle is drawn into the whole destination rectangle with
                // bicubic filtering, so the image is scaled rather than cropped.
                graphics.DrawImage(image, new Rectangle(destX, destY, destWidth, destHeight), new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight), GraphicsUnit.Pixel);
            }
            return newImage;
        }

        /// <summary>
        /// Opens the source for reading and creates or truncates the destination, then writes a
        /// single-image icon file through the stream overload. Both files are closed when it
        /// returns.
        /// </summary>
        public static bool ConvertImageToIcon(string souceImageFilePath, string convertedImageFilePath, int size, bool keepAspectRatio = false) {
            using(FileStream inputStream = new FileStream(souceImageFilePath, FileMode.Open))
            using(FileStream outputStream = new FileStream(convertedImageFilePath, FileMode.Create)) {
                return ConvertImageToIcon(inputStream, outputStream, size, keepAspectRatio);
            }
        }

        public static bool ConvertImageToIcon(Stream inputStream, Stream outputStream, int size, bool keepAspectRatio = false) {
            // The decoded image is cast to Bitmap, and a stream that cannot be decoded throws
            // here.
            Bitmap inputBitmap = (Bitmap)Bitmap.FromStream(inputStream);
            if(inputBitmap != null) {
                int width, height;
                if(keepAspectRatio) {
                    width = size;
                    // Integer arithmetic applies: a 300 by 200 source with a size of 64 gives a
                    // height of 200 × 64 / 300 = 42.
                    height = inputBitmap.Height * size / inputBitmap.Width;
                }
                else {
                    width = height = size;
                }
                Bitmap newBitmap = new Bitmap(inputBitmap, new Size(width, height));
                if(newBitmap != null) {
                    MemoryStream memoryStream = new MemoryStream();
                    // The resized image is stored inside the icon as PNG data.
                    newBitmap.Save(memoryStream, ImageFormat.Png);

                    BinaryWriter writer = new BinaryWriter(outputStream);
                    if(outputStream != null && writer != null) {
                        // This writes a 6-byte icon header for one image, then a 16-byte directory
                        // entry describing it, and then the image bytes.
                        writer.Write((byte)0);
                        writer.Write((byte)0);
                        writer.Write((short)1);
                        writer.Write((short)1);
                        // The byte casts keep only the low 8 bits, so a size of 256 is written as
                        // 0.
                        writer.Write((byte)width);
                        writer.Write((byte)height);
                        writer.Write((byte)24);
                        writer.Write((byte)0);
                        writer.Write((short)0);
                        writer.Write((short)32);
                        // The entry records the length of the PNG data that follows.
                        writer.Write((int)memoryStream.Length);
                        // 22 is the offset where the image data begins: 6 header bytes plus the 16
                        // entry bytes written above.
                        writer.Write(22);
                        writer.Write(memoryStream.ToArray());
                        // The writer is flushed but not disposed, so the output stream stays open
                        // for the caller.
                        writer.Flush();
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns a WPF image of the file's icon, trying the largest embedded icon first and then
        /// the icon the shell associates with the file. A missing file returns null, and errors
        /// show a message box.
        /// </summary>
        public static BitmapSource ExtractIconFromSource(string filePath) {
            BitmapSource imageSource = null;

            if(File.Exists(filePath)) {
                try {
                    using(Icon hiResIcon = GetHiResIcon(filePath)) {
                        if(hiResIcon != null) {
                            // The high-resolution icon is converted to a bitmap and scaled into
                            // the 92-pixel box like any other image.
                            imageSource = ResizeImageToBitMapSource(hiResIcon.ToBitmap());
                        }
                    }

                    if(imageSource == null) {
                        // The associated icon is used at its own size, without the 92-pixel resize
                        // applied to the branch above.
                        using(Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(filePath)) {
                            if(icon != null) {
                                imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions());
                            }
                        }
                    }
                }
                catch(Exception ex) {
                    System.Windows.MessageBox.Show(string.Format("Error in ExtractIconFromSource(): {0}", ex.Message), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
            return imageSource;
        }

        /// <summary>
        /// Tries the sizes from largest to smallest and keeps the first icon the file provides, so
        /// 512 is preferred over 256 and so on down to 16. Returns null when the file is missing or
        /// has no icon at any of these sizes.
        /// </summary>
        public static Icon GetHiResIcon(string filePath) {
            ThrowIfNullOrEmpty("filePath", filePath);

            Icon hiResIcon = null;

            if(File.Exists(filePath)) {
                IntPtr[] hIcons = new IntPtr[] { IntPtr.Zero };
                IntPtr[] iIcons = new IntPtr[] { IntPtr.Zero };
                int[] iconSizeList = { 512, 256, 128, 64, 48, 32, 24, 16 };
                foreach(int size in iconSizeList) {
                    // This requests one icon, the first in the file at index 0, drawn at size by
                    // size pixels.
                    Win32.PrivateExtractIcons(filePath, 0, size, size, hIcons, iIcons, 1, 0);

                    // A non-zero handle means the icon was extracted at this size, so the smaller
                    // sizes are not tried.
                    if(hIcons[0] != IntPtr.Zero) {
                        break;
                    }
                }
                if(hIcons[0] != IntPtr.Zero) {
                    // The copy owns its own handle, so the extracted one is destroyed here.
                    hiResIcon = (Icon)Icon.FromHandle(hIcons[0]).Clone();
                    Win32.DestroyIcon(hIcons[0]);
                }
            }

            return hiResIcon;
        }

        /// <summary>
        /// Shrinks the dimensions in place so that neither exceeds max while keeping their ratio;
        /// images already within max are left alone. With max 92, 200 by 100 (height by width)
        /// becomes 92 by 46, and a width of 300 with a height of 150 becomes 92 wide by 46 high.
        /// </summary>
        private static void GetAspectRatioDimensions(ref float height, ref float width, int max) {
            if(height > max || width > max) {
                // When height is the larger side it is set to max and width is scaled by the same
                // factor. Because width was smaller, it then ends up below max.
                if(height > width) {
                    width = (max / height) * width;
                    height = max;
                }
                // When width is the larger side, or the two sides are equal, width is set to max
                // and height is scaled; a 200 by 200 image becomes 92 by 92.
                if(width > max) {
                    height = (max / width) * height;
                    width = max;
                }
            }
        }



        /// <summary>
        /// Uses the assembly of the code that called this overload, not this library, to build the
        /// resource URI.
        /// </summary>
        public static ImageSource GetImageSourceFromAssembly(string resourcePath) {
            return GetImageSourceFromAssembly(Assembly.GetCallingAssembly(), resourcePath);
        }

        public static ImageSource GetImageSourceFromAssembly(Assembly resourceAssembly, string resourcePath) {

            // An empty path returns null instead of throwing.
            if(string.IsNullOrEmpty(resourcePath)) {
                return null;
            }

            // The "pack" URI scheme is registered when the WPF Application type initializes.
            // Outside a WPF application it is not known yet, so creating an Application here
            // registers it.
            if(!UriParser.IsKnownScheme("pack")) {
                new System.Windows.Application();
            }

            string assemblyName = resourceAssembly.GetName().Name;
            string resourceURI = string.Format("pack://application:,,,/{0};component/{1}", assemblyName, resourcePath);

            Uri uri = new Uri(resourceURI, UriKind.RelativeOrAbsolute);
            return BitmapFrame.Create(uri);
        }

        /// <summary>
        /// Reads an embedded manifest resource of the calling assembly into a frozen BitmapImage;
        /// the resource path must be the full manifest name.
        /// </summary>
        public static BitmapSource GetBitmapSourceFromAssembly(string resourcePath) {
            ThrowIfNullOrEmpty("resourcePath", resourcePath);
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = Assembly.GetCallingAssembly().GetManifestResourceStream(resourcePath);
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }

        /// <summary>
        /// Loads an embedded manifest resource of the calling assembly as a GDI+ Bitmap. The stream
        /// is not disposed, because a Bitmap created from a stream reads from it for as long as the
        /// Bitmap lives.
        /// </summary>
        public static Bitmap GetBitmapFromResource(string resourcePath) {
            Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourcePath);
            return new Bitmap(stream);
        }

        /// <summary>
        /// Saves whatever the URL returns to the destination path, overwriting an existing file and
        /// without checking that the content is an image.
        /// </summary>
        public static void DownloadImageFromURL(string url, string destinationFilePath) {
            using(WebClient client = new WebClient()) {
                client.DownloadFile(url, destinationFilePath);
            }
        }

        /// <summary>
        /// Builds a frozen BitmapImage from the URL; OnLoad makes it keep its data in memory and
        /// not go back to the source after loading.
        /// </summary>
        public static BitmapImage DownloadImageFromURL(string url) {
            ThrowIfNullOrEmpty("url", url);

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(url, System.UriKind.RelativeOrAbsolute);
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }

        /// <summary>
        /// Returns the cell container at the column index for a row, or null for a null row.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow dataGridRow, int column) {
            DataGridCell cell = null;
            if(dataGridRow != null) {
                // The cells presenter exists only once the row has been generated visually.
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(dataGridRow);

                if(presenter == null) {
                    // A row that has not been generated yet, for example because of
                    // virtualization, is scrolled into view together with the column so its
                    // presenter is created before the second lookup.
                    dataGrid.ScrollIntoView(dataGridRow, dataGrid.Columns[column]);
                    presenter = GetVisualChild<DataGridCellsPresenter>(dataGridRow);
                }

                // ContainerFromIndex returns null for a column whose cell has not been generated.
                cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }
            return cell;
        }

        /// <summary>
        /// Sets the background of one cell when the row and cell exist; nothing happens otherwise.
        /// </summary>
        public static void ChangeCellBackgroundColor(DataGrid dataGrid, DataGridRow datagridRow, int columnIndex, SolidColorBrush solidColorBrush) {
            if(datagridRow != null) {
                DataGridCell cell = GetCell(dataGrid, datagridRow, columnIndex);
                if(cell != null) {
                    cell.Background = solidColorBrush;
                }
            }
        }

        /// <summary>
        /// Sets the border brush of one cell. The row comes before the grid in this parameter list,
        /// the reverse of ChangeCellBackgroundColor.
        /// </summary>
        public static void ChangeCellBorderColor(DataGridRow datagridRow, DataGrid dataGrid, int columnIndex, SolidColorBrush solidColorBrush) {
            if(datagridRow != null) {
                DataGridCell cell = GetCell(dataGrid, datagridRow, columnIndex);
                if(cell != null) {
                    cell.BorderBrush = solidColorBrush;
                }
            }
        }

        /// <summary>
        /// Searches depth first and returns the first descendant assignable to T: the first child
        /// is searched fully before the second child is examined. It returns null when nothing
        /// matches.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for(int i = 0; i < numVisuals; i++) {
                Visual visual = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = visual as T;
                if(child == null) {
                    child = GetVisualChild<T>(visual);
                }
                if(child != null) {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the nearest ancestor
        /// assignable to T, or null at the root.
        /// </summary>
        public static T GetVisualParent<T>(DependencyObject child) where T : DependencyObject {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we’ve reached the end of the tree
            if(parentObject == null) {
                return null;
            }

            //check if the parent matches the type we’re looking for
            T parent = parentObject as T;
            if(parent != null) {
                return parent;
            }
            else {
                //use recursion to proceed with next level
                return GetVisualParent<T>(parentObject);
            }
        }

        /// <summary>
        /// Collects the current element and all of its descendants in depth-first order, keeping
        /// only those whose runtime type is exactly T. Subclasses of T are not collected.
        /// </summary>
        private static void GetVisualChildren<T>(DependencyObject current, Collection<T> children) where T : DependencyObject {
            if(current != null) {
                if(current.GetType() == typeof(T)) {
                    children.Add((T)current);
                }

                for(int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++) {
                    GetVisualChildren<T>(VisualTreeHelper.GetChild(current, i), children);
                }
            }
        }

        /// <summary>
        /// Returns null for a null root and an empty collection when nothing matches; the root
        /// itself is included when its type is T.
        /// </summary>
        public static Collection<T> GetVisualChildren<T>(DependencyObject current) where T : DependencyObject {
            if(current == null) {
                return null;
            }

            Collection<T> visualChildren = new Collection<T>();
            GetVisualChildren(current, visualChildren);
            return visualChildren;
        }

        /// <summary>
        /// Returns the first descendant of type T, in depth-first order, whose TemplatedParent is
        /// the given element, which picks out a named part of that element's own control template.
        /// Returns null when there is none.
        /// </summary>
        public static T GetVisualChild<T, P>(P templatedParent)
         where T : FrameworkElement
         where P : FrameworkElement {
            foreach(T child in GetVisualChildren<T>(templatedParent)) {
                if(child.TemplatedParent == templatedParent) {
                    return child;
                }
            }
            return null;
        }

        public static void SortDataGrid(DataGrid dataGrid, System.ComponentModel.ListSortDirection sortDirection, params object[] columnNames) {
            // Existing sort descriptions are removed first, so only the columns passed here take
            // effect.
            dataGrid.Items.SortDescriptions.Clear();
            // Each argument is cast to string and becomes the next sort key, all in the same
            // direction; for example, "Name" then "Date" sorts by name and then by date within
            // equal names. An argument that is not a string throws InvalidCastException.
            foreach(string columnName in columnNames) {
                System.ComponentModel.SortDescription sortDescription = new System.ComponentModel.SortDescription(columnName, sortDirection);
                dataGrid.Items.SortDescriptions.Add(sortDescription);
            }
        }

        /// <summary>
        /// False maps to Hidden, which still reserves layout space, not to Collapsed.
        /// </summary>
        internal static Visibility BoolToVisibility(bool isVisible) {
            if(isVisible == false) {
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Shows a modal WPF message box with an OK button and an exclamation icon.
        /// </summary>
        public static void ShowOkMessage(string message, string heading) {
            MessageBox.Show(message, heading, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Builds a WinForms MenuItem whose Click event calls the given handler.
        /// </summary>
        public static MenuItem BuildMenuItem(string text, int index, EventHandler eventHandler) {
            MenuItem menuItem = new MenuItem {
                Text = text,
                Index = index
            };
            // The handler is wrapped in a new delegate bound to its Invoke method, so it runs
            // whenever the item is clicked.
            menuItem.Click += new EventHandler(eventHandler.Invoke);
            return menuItem;
        }

        /// <summary>
        /// Walks the entire tree through FindFiles, even after the first match has been found, and
        /// reports whether anything matched.
        /// </summary>
        public static bool FileExists(string rootFolderPath, string fileExtension) {
            var files = FindFiles(rootFolderPath, fileExtension);

            return !IsNullOrEmpty(files);
        }

        /// <summary>
        /// Returns the full paths of matching files under the folder and all of its readable
        /// subfolders.
        /// </summary>
        public static List<string> FindFiles(string rootFolderPath, string fileExtension) {
            List<string> files = new List<string>();
            SearchDirectories(rootFolderPath, fileExtension, ref files);

            return files;
        }

        private static void SearchDirectories(string rootFolderPath, string fileExtension, ref List<string> foundFiles) {
            foreach(var file in Directory.GetFiles(rootFolderPath)) {
                var fileName = Path.GetFileName(file);
                // Only "*.*" acts as a wildcard. Any other value is a case-insensitive name
                // suffix, so ".txt" matches "a.TXT", while "*.txt" matches only names ending in
                // the literal text "*.txt".
                if(fileExtension == "*.*" || fileName.EndsWith(fileExtension, StringComparison.OrdinalIgnoreCase)) {
                    foundFiles.Add(Path.Combine(rootFolderPath, fileName));
                }
            }
            // Subfolders that deny access are skipped, but an access error on the root folder
            // itself propagates to the caller.
            foreach(var directory in Directory.GetDirectories(rootFolderPath)) {
                try {
                    SearchDirectories(directory, fileExtension, ref foundFiles);
                }
                catch(UnauthorizedAccessException) { }
            }
        }

        /// <summary>
        /// Builds a WinForms tree of the folder's subfolders and files; each node's text is the
        /// folder or file name, not its full path.
        /// </summary>
        public static TreeNode ListDirectory(string filePath) {
            ThrowIfNullOrEmpty("filePath", filePath);

            DirectoryInfo rootDirectoryInfo = new DirectoryInfo(filePath);
            TreeNode treeNode = CreateDirectoryNode(rootDirectoryInfo);
            return treeNode;
        }

        /// <summary>
        /// Subfolder nodes are added before file nodes, recursively. When access is denied, the
        /// node is returned holding whatever was added before the exception, and a subfolder denied
        /// at its root still gets an empty node.
        /// </summary>
        public static TreeNode CreateDirectoryNode(DirectoryInfo directoryInfo) {
            TreeNode treeNode = null;
            try {
                treeNode = new TreeNode(directoryInfo.Name);
                treeNode.Name = directoryInfo.Name;

                foreach(var directory in directoryInfo.GetDirectories()) {
                    treeNode.Nodes.Add(CreateDirectoryNode(directory));
                }

                foreach(var file in directoryInfo.GetFiles()) {
                    treeNode.Nodes.Add(new TreeNode(file.Name));
                }
            }
            catch(UnauthorizedAccessException) { }
            return treeNode;
        }

        /// <summary>
        /// Adds the byte length of every file under the folder to size, recursively; a path that is
        /// not a directory adds nothing.
        /// </summary>
        private static void GetDirectorySize(string rootFolderPath, ref double size) {
            if(IsDirectory(rootFolderPath)) {
                var di = new DirectoryInfo(rootFolderPath);

                try {
                    foreach(var file in di.GetFiles()) {
                        size = size + file.Length;
                    }

                    foreach(var directory in Directory.GetDirectories(rootFolderPath)) {
                        try {
                            GetDirectorySize(directory, ref size);
                        }
                        catch(UnauthorizedAccessException) { }
                    }
                }
                catch(UnauthorizedAccessException) { }
            }
        }

        /// <summary>
        /// Returns true only when the path exists and has the Directory attribute; any exception,
        /// such as a missing path or denied access, gives false.
        /// </summary>
        public static bool IsDirectory(string folderPath) {
            bool isDirectory = false;
            try {
                FileAttributes attr = File.GetAttributes(folderPath);
                if((attr & FileAttributes.Directory) == FileAttributes.Directory) {
                    isDirectory = true;
                }
            }
            catch(Exception) { }
            return isDirectory;
        }

        /// <summary>
        /// Adds one for every file under the folder, recursively, and skips subfolders that deny
        /// access.
        /// </summary>
        private static void GetDirectoryFileCount(string rootFolderPath, ref double count) {
            if(IsDirectory(rootFolderPath)) {
                var di = new DirectoryInfo(rootFolderPath);

                try {
                    foreach(var file in di.GetFiles()) {
                        count = count + 1;
                    }

                    foreach(var directory in Directory.GetDirectories(rootFolderPath)) {
                        try {
                            GetDirectoryFileCount(directory, ref count);
                        }
                        catch(UnauthorizedAccessException) { }
                    }
                }
                catch(UnauthorizedAccessException) { }
            }
        }

        /// <summary>
        /// Returns the total size in bytes as a double, and 0 when the path is not a directory.
        /// </summary>
        public static double GetDirectorySize(string filePath) {
            ThrowIfNullOrEmpty("filePath", filePath);
            double fileSize = 0;
            GetDirectorySize(filePath, ref fileSize);
            return fileSize;
        }

        /// <summary>
        /// Unlike GetDirectorySize, this has no argument guard, and an invalid path simply yields 0
        /// through IsDirectory.
        /// </summary>
        public static double GetDirectoryFileCount(string filePath) {
            double fileCount = 0;
            GetDirectoryFileCount(filePath, ref fileCount);
            return fileCount;
        }

        /// <summary>
        /// Lists only fixed drives and skips removable, network and optical ones.
        /// </summary>
        public static List<string> GetAvailableDriveList() {
            List<string> driveList = new List<string>();
            DriveInfo[] drives = DriveInfo.GetDrives();
            if(!IsNullOrEmpty(drives)) {
                foreach(var drive in drives) {
                    if(drive.DriveType == DriveType.Fixed) {
                        var ready = drive.IsReady ? string.Format(" - {0}", drive.VolumeLabel) : null;
                        // The format string has only a {0} placeholder, so each entry is just the
                        // drive name, such as "C:\".
                        driveList.Add(string.Format("{0}", drive.Name, drive.DriveType, ready));
                    }
                }
            }
            return driveList;
        }

        /// <summary>
        /// Returns the free space in bytes that is available to the current user, or 0 when the
        /// drive is not in the fixed-drive list.
        /// </summary>
        public static double GetDriveAvailableFreeSpace(string driveLetter) {
            ThrowIfNullOrEmpty("driveLetter", driveLetter);
            double freeSpace = 0;

            var drives = GetAvailableDriveList();
            // List.Contains compares exactly, so the argument must look like a list entry: "C:\"
            // matches, but "C:" or "c:\" gives 0.
            if(!IsNullOrEmpty(drives) && drives.Contains(driveLetter)) {
                DriveInfo drive = new DriveInfo(driveLetter);
                if(drive != null) {
                    freeSpace = drive.AvailableFreeSpace;
                }
            }
            return freeSpace;
        }

        /// <summary>
        /// Queries WMI for logical disks with DriveType 5 and the given DeviceID and gathers every
        /// property of every match into one collection. A drive that does not match gives an empty
        /// collection.
        /// </summary>
        public static Collection<PropertyData> GetDriveDetails(string driveLetter) {

            Collection<PropertyData> properties = new Collection<PropertyData>();

            // Backslashes and single quotes are escaped so they stay literal inside the quoted WQL
            // string; null becomes an empty ID. A value such as "D:" passes through unchanged.
            string escapedDriveLetter = (driveLetter ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            using(ManagementObjectSearcher searcher = new ManagementObjectSearcher(string.Format("SELECT * FROM Win32_LogicalDisk WHERE DriveType=5 and DeviceID='{0}'", escapedDriveLetter))) {

                foreach(ManagementObject queryObj in searcher.Get()) {
                    foreach(PropertyData data in queryObj.Properties) {
                        properties.Add(data);
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// Finds a property by exact, case-sensitive name and returns its value as text, or an
        /// empty string when the property is missing or its value is null.
        /// </summary>
        public static string GetPropertyValue(Collection<PropertyData> properties, string propertyName) {
            if(properties == null) {
                throw new ArgumentNullException("properties");
            }
            if(string.IsNullOrEmpty(propertyName)) {
                throw new ArgumentNullException("propertyName");
            }
            string value = string.Empty;
            PropertyData data = properties.Where(p => p.Name == propertyName).FirstOrDefault();

            if(data != null && data.Value != null) {
                value = data.Value.ToString();
            }
            return value;
        }

        /// <summary>
        /// Returns every drive reported as a CD-ROM drive, ready or not.
        /// </summary>
        public static List<DriveInfo> GetAllcdRomDrives() {
            return DriveInfo.GetDrives().Where(driveInfo => driveInfo.DriveType == DriveType.CDRom).ToList();
        }

        public static DriveInfo GetDriveStatus(string driveLetter) {
            // The root "D:\" is split at the backslash to "D:", so the argument must be in that
            // form; "D:\" or "D" finds nothing and returns null.
            return GetAllcdRomDrives().Where(driveInfo => driveInfo.RootDirectory.ToString().Split(@"\".ToCharArray())[0] == driveLetter).FirstOrDefault();
        }

        /// <summary>
        /// Reports whether the current user can write a file at the path. The check must open an
        /// existing file for read and write, or create, write and then delete a new one. Any
        /// exception gives false.
        /// </summary>
        public static bool CanCreateFile(string filePath) {
            bool success = false;
            try {
                // An existing file is only opened for writing, so its content is kept.
                if(File.Exists(filePath)) {
                    using(new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite)) {
                        success = true;
                    }
                    return success;
                }

                // One byte is written so the creation is a real write, not just an open.
                using(FileStream stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite)) {
                    stream.WriteByte(0xff);
                }

                // Success is recorded only after the test file has been deleted again, so a file
                // that could be created but not removed reports false through the catch.
                if(File.Exists(filePath)) {
                    File.Delete(filePath);
                    success = true;
                }
            }
            catch { }
            return success;
        }

        /// <summary>
        /// Counts every folder below the path at all depths, returned as a double; a path that does
        /// not exist gives 0.
        /// </summary>
        public static double CountSubfolders(string folderPath) {
            ThrowIfNullOrEmpty("folderPath", folderPath);
            string[] subDirectories = new string[0];
            if(Directory.Exists(folderPath)) {
                try {
                    // An access error at any depth aborts the whole enumeration, so the array
                    // stays empty and the count becomes 0.
                    subDirectories = Directory.GetDirectories(folderPath, "*.*", SearchOption.AllDirectories);
                }
                catch(UnauthorizedAccessException) { }
            }
            return subDirectories.Length;
        }

        /// <summary>
        /// Removes every character that is invalid in file names and then every character invalid
        /// in paths, then trims; for example, "a:b?.txt " becomes "ab.txt". A null argument throws.
        /// </summary>
        public static string StripInvalidCharacters(string s) {
            foreach(char c in System.IO.Path.GetInvalidFileNameChars()) {
                s = s.Replace(c.ToString(), string.Empty);
            }

            foreach(char c in System.IO.Path.GetInvalidPathChars()) {
                s = s.Replace(c.ToString(), string.Empty);
            }
            return s.Trim();
        }

        public static string BrowseForFilePath(string initialFolder, List<string> filter) {
            // An empty filter list throws, because the dialog needs at least one filter.
            ThrowIfNullOrEmpty("filter", filter);

            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The entries are joined with "|", so each entry must be a description and pattern
            // pair such as "Text files (*.txt)|*.txt".
            openFileDialog.Filter = string.Join("|", filter);
            openFileDialog.FilterIndex = 0;
            openFileDialog.AutoUpgradeEnabled = true;
            openFileDialog.ValidateNames = true;
            if(!string.IsNullOrWhiteSpace(initialFolder) && Directory.Exists(initialFolder)) {
                openFileDialog.InitialDirectory = initialFolder;
            }
            else {
                // When the initial folder is blank or missing, the dialog starts at the root of
                // drive C.
                openFileDialog.InitialDirectory = @"C:\";
            }

            string filePath = string.Empty;

            // A cancelled dialog leaves the empty string as the result.
            DialogResult result = openFileDialog.ShowDialog();
            if(result == System.Windows.Forms.DialogResult.OK) {
                filePath = openFileDialog.FileName;
            }

            return filePath;
        }

        /// <summary>
        /// Shows a folder picker that starts at an existing initial folder or at the root of drive
        /// C, and returns an empty string when cancelled.
        /// </summary>
        public static string BrowseForFolder(string initialFolder) {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = true;

            if(!string.IsNullOrEmpty(initialFolder) && Directory.Exists(initialFolder)) {
                folderBrowserDialog.SelectedPath = initialFolder;
            }
            else {
                folderBrowserDialog.SelectedPath = @"C:\";
            }

            string folderPath = string.Empty;

            DialogResult result = folderBrowserDialog.ShowDialog();
            if(result == System.Windows.Forms.DialogResult.OK) {
                folderPath = folderBrowserDialog.SelectedPath;
            }

            return folderPath;
        }

        /// <summary>
        /// Splits text into lines; null or whitespace-only input returns null, not an empty list.
        /// </summary>
        public static List<string> TextDataToList(string data, bool removeEmptyLines) {
            List<string> items = null;
            char[] lineSeparators = new[] { '\r', '\n' };
            if(!string.IsNullOrWhiteSpace(data)) {
                if(removeEmptyLines) {
                    // Splitting on '\r' and '\n' separately means "a\r\nb" gives "a", "", "b"
                    // unless empty entries are removed. This branch also drops lines that contain
                    // only whitespace, giving "a", "b".
                    items = data.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
                }
                else {
                    items = data.Split(lineSeparators).ToList();
                }
            }

            return items;
        }

        /// <summary>
        /// The alpha channel is dropped, so the result is always fully opaque.
        /// </summary>
        public static System.Drawing.Color ColorFromSolidColorBrush(SolidColorBrush solidBrushColor) {
            Color color = solidBrushColor.Color;
            return System.Drawing.Color.FromArgb(color.R, color.G, color.B);
        }

        public static SolidColorBrush MediaColorFromMediaBrush(Brush brush) {
            // The brush is printed as text and parsed back, which suits solid brushes whose text
            // form is a color such as "#FFFF0000"; other brush types fail to parse or cast.
            SolidColorBrush solidColorBrush = (SolidColorBrush)new BrushConverter().ConvertFromString(brush.ToString());
            return solidColorBrush;
        }

        public static Brush MediaBrushFromSolidColorBrush(SolidColorBrush solidColorBrush) {
            // Creates a new brush of the same color, which can be modified even if the source
            // brush is frozen; opacity and transforms are not copied.
            return new SolidColorBrush(solidColorBrush.Color);
        }

        public static System.Drawing.Color ColorFromWPFColor(Color color) {
            // As with ColorFromSolidColorBrush, alpha is dropped and the result is opaque.
            return System.Drawing.Color.FromArgb(color.R, color.G, color.B);
        }

        public static SolidColorBrush ColorValueToSolidColorBrush(string hexColorValue) {
            ThrowIfNullOrEmpty("hexColorValue", hexColorValue);

            BrushConverter converter = new BrushConverter();
            // A string that does not parse throws; the "as" cast gives null if the converter
            // returns a brush type other than a solid brush.
            return converter.ConvertFromString(hexColorValue) as SolidColorBrush;
        }

        public static Color ColorValueToColor(string hexColorValue) {
            ThrowIfNullOrEmpty("hexColorValue", hexColorValue);

            // Accepts the forms WPF's ColorConverter parses, such as "#RRGGBB", "#AARRGGBB" and
            // named colors; other strings throw.
            Color mediaColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hexColorValue);
            return mediaColor;
        }

        public static SolidColorBrush ColorNameToSolidColorBrush(string colorName) {
            ThrowIfNullOrEmpty("colorName", colorName);

            // Works with named colors such as "Red" and with hex strings, because BrushConverter
            // parses both.
            SolidColorBrush mediaBrush = (SolidColorBrush)new BrushConverter().ConvertFromString(colorName);
            return mediaBrush;
        }

        public static System.Drawing.Color HTMLColorValueToColor(string hexColorValue) {
            ThrowIfNullOrEmpty("hexColorValue", hexColorValue);

            // ColorTranslator.FromHtml accepts HTML hex values such as "#FF0000" and named colors.
            return System.Drawing.ColorTranslator.FromHtml(hexColorValue);
        }

        public static SolidColorBrush GetRandomColor() {
            var colors = new SolidColorBrush[] {
                Brushes.Aqua,
                Brushes.Blue,
                Brushes.BlueViolet,
                Brushes.Chartreuse,
                Brushes.Crimson,
                Brushes.DarkBlue,
                Brushes.DarkViolet,
                Brushes.ForestGreen,
                Brushes.Lime,
                Brushes.Magenta,
                Brushes.Red,
                Brushes.RoyalBlue,
            };
            // Next(12) returns 0 to 11, so each of the twelve brushes is equally likely.
            return colors[random.Next(colors.Length)];
        }

        /// <summary>
        /// Writes red, green and blue as six uppercase hex digits without '#' and drops alpha; for
        /// example, 255, 128, 0 gives "FF8000".
        /// </summary>
        public static string ColorToHexString(Color color) {
            char[] hexDigits = {
                '0', '1', '2', '3' ,'4', '5', '6', '7',
                '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
            };

            byte[] b = { color.R, color.G, color.B };
            char[] chars = new char[b.Length * 2];

            for(int i = 0; i < b.Length; i++) {
                int v = b[i];
                // The high four bits select the first digit and the low four bits the second: 128
                // >> 4 is 8 and 128 & 0xF is 0, giving "80".
                chars[i * 2] = hexDigits[v >> 4];
                chars[i * 2 + 1] = hexDigits[v & 0xF];
            }

            return new string(chars);
        }

        /// <summary>
        /// Looks through the public static properties of the WPF Colors class and returns the first
        /// one equal to the color, alpha included, or an empty string when none is.
        /// </summary>
        public static string GetKnownColorName(Color color) {
            string knownColor = string.Empty;
            var type = typeof(Colors);
            var properties = type.GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            foreach(var property in properties) {
                var wpfColor = (Color)property.GetValue(null, null);
                if(wpfColor == color) {
                    knownColor = property.Name;
                    break;
                }
            }
            return knownColor;
        }

        /// <summary>
        /// Compares only red, green and blue, ignoring alpha, against the static color properties
        /// of System.Drawing.Color and returns the first match in the order reflection lists them.
        /// </summary>
        public static string GetKnownColorName(System.Drawing.Color color) {
            string knownColor = string.Empty;
            var type = typeof(System.Drawing.Color);
            var properties = type.GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            foreach(var property in properties) {
                var drawingColor = (System.Drawing.Color)property.GetValue(null, null);
                if(drawingColor.R == color.R && drawingColor.G == color.G && drawingColor.B == color.B) {
                    knownColor = property.Name;
                    break;
                }
            }
            return knownColor;
        }

        /// <summary>
        /// Uses the brush's color and the WPF name lookup, so alpha must match as well.
        /// </summary>
        public static string GetKnownColorName(SolidColorBrush solidColorBrush) {
            return GetKnownColorName(solidColorBrush.Color);
        }

        /// <summary>
        /// The XML root must be the serialized form of Collection&lt;T&gt;. A resource name that is
        /// not found gives a null stream, and the StreamReader constructor throws on it.
        /// </summary>
        public static Collection<T> DeserializeFromXMLResource<T>(string resourcePath) {
            ThrowIfNullOrEmpty("resourcePath", resourcePath);
            Stream s = Assembly.GetCallingAssembly().GetManifestResourceStream(resourcePath);
            Collection<T> collection = new Collection<T>();
            using(TextReader reader = new StreamReader(s)) {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Collection<T>));
                collection = (Collection<T>)xmlSerializer.Deserialize(reader);
            }
            return collection;
        }

        /// <summary>
        /// StreamWriter overwrites any existing file at the path.
        /// </summary>
        public static void SerializeObjectToXML<T>(T dataItem, string filePath) {
            ThrowIfNullOrEmpty("filePath", filePath);

            using(TextWriter writer = new StreamWriter(filePath)) {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, dataItem);
            }
        }

        /// <summary>
        /// The text written through a StringWriter declares encoding="utf-16" in its XML header.
        /// </summary>
        public static string SerializeObjectToXMLString<T>(T dataItem) {
            string data = string.Empty;
            using(StringWriter sw = new StringWriter()) {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(sw, dataItem);
                data = sw.ToString();
            }
            return data;
        }

        /// <summary>
        /// A missing file throws before the XmlSerializer is created.
        /// </summary>
        public static T DeserializeObjectFromXMLFile<T>(string filePath) where T : class, new() {
            ThrowIfNullOrEmpty("filePath", filePath);

            if(!File.Exists(filePath)) {
                throw new Exception(string.Format("Error: Could not find file: {0}", filePath));
            }

            // The new T() instance is replaced by the deserialized one; it only satisfies the
            // constraint and the initial assignment.
            T data = new T();

            using(TextReader reader = new StreamReader(filePath)) {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                data = (T)xmlSerializer.Deserialize(reader);
            }
            return data;
        }

        /// <summary>
        /// Whitespace-only input is rejected by the guard before parsing.
        /// </summary>
        public static T DeserializeObjectFromXMLString<T>(string data) where T : class, new() {
            ThrowIfNullOrEmpty("data", data);
            T result = new T();

            using(StringReader reader = new StringReader(data)) {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                result = (T)xmlSerializer.Deserialize(reader);
            }
            return result;
        }

        /// <summary>
        /// Boxing means a value-type argument is never null, so only references and Nullable values
        /// without a value throw.
        /// </summary>
        public static void ThrowIfNull<T>(string objectName, T objectData) {
            ThrowIfNull<T>(objectName, objectData, ArgumentNullExceptionMessage);
        }

        public static void ThrowIfNull<T>(string objectName, T objectData, string errorMessage) {
            if(objectData == null) {
                throw new ArgumentNullException(objectName, errorMessage);
            }
        }

        public static void ThrowIfNullOrEmpty(string objectName, string objectData) {
            ThrowIfNullOrEmpty(objectName, objectData, ArgumentNullExceptionMessage);
        }

        /// <summary>
        /// IsNullOrWhiteSpace means strings such as "   " are rejected as well as null and empty
        /// ones.
        /// </summary>
        public static void ThrowIfNullOrEmpty(string objectName, string objectData, string errorMessage) {
            if(string.IsNullOrWhiteSpace(objectData)) {
                throw new ArgumentNullException(objectName, errorMessage);
            }
        }

        public static void ThrowIfNullOrEmpty<T>(string objectName, IEnumerable<T> objectData) {
            ThrowIfNullOrEmpty(objectName, objectData, ArgumentNullCollectionMessage);
        }

        /// <summary>
        /// Checking emptiness starts an enumeration and reads one element, so a lazy sequence is
        /// evaluated once here and again by whatever the caller does next.
        /// </summary>
        public static void ThrowIfNullOrEmpty<T>(string objectName, IEnumerable<T> objectData, string errorMessage) {
            if(IsNullOrEmpty(objectData)) {
                throw new ArgumentNullException(objectName, errorMessage);
            }
        }

        /// <summary>
        /// Pairs a program's display name with its version as read from the uninstall registry
        /// entries.
        /// </summary>
        public class InstalledApp {
            public string DisplayName { get; set; }
            public string DisplayVersion { get; set; }
        }

        /// <summary>
        /// Reads the uninstall entries under HKEY_LOCAL_MACHINE and returns one item for each entry
        /// that has a display name; an entry that fails to read is skipped.
        /// </summary>
        public static List<InstalledApp> GetInstalledApplicationTitles() {
            List<InstalledApp> installedApps = new List<InstalledApp>();
            string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            // The key is opened through the registry view of the running process, so the process's
            // bitness decides which uninstall list is read.
            using(Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(uninstallKey)) {
                string[] skNames = rk.GetSubKeyNames();
                foreach(string skName in skNames) {
                    using(Microsoft.Win32.RegistryKey sk = rk.OpenSubKey(skName)) {
                        try {
                            string displayName = string.Empty;
                            object displayNameValue = sk.GetValue("DisplayName");
                            if(displayNameValue != null) {
                                displayName = displayNameValue.ToString();
                            }

                            if(!string.IsNullOrWhiteSpace(displayName)) {
                                // Entries without a DisplayVersion value get the text N\A.
                                string displayVersion = "N\\A";
                                object displayVersionValue = sk.GetValue("DisplayVersion");
                                if(displayVersionValue != null) {
                                    displayVersion = displayVersionValue.ToString();
                                }

                                installedApps.Add(new InstalledApp { DisplayName = displayName, DisplayVersion = displayVersion });
                            }
                        }
                        catch(Exception) { }
                    }
                }
            }
            return installedApps;
        }

        /// <summary>
        /// Parses the hex digits after removing '#', and FromArgb reads the top byte as alpha.
        /// "#FFFF0000" gives opaque red, while "#FF0000" gives 0x00FF0000, whose alpha is 0.
        /// </summary>
        private static System.Drawing.Color BuildColor(string colorCode) {
            int colorValue = int.Parse(colorCode.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
            return System.Drawing.Color.FromArgb(colorValue);
        }

        public static double ConvertCelsiusToFahrenheit(double c) {
            // For example, 100 becomes 1.8 × 100 + 32 = 212.
            return 1.8 * c + 32;
        }

        /// <summary>
        /// Shows the message in a modal error message box; nothing is written to a log.
        /// </summary>
        public static void LogErrorMessage(string message) {
            System.Windows.MessageBox.Show(message, "Ach du lieben!!!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }

        /// <summary>
        /// Sends one plain-text message to all recipients through a fixed SMTP host; any failure,
        /// including a malformed address, is shown in a message box.
        /// </summary>
        public static void SendMail(List<string> recipients, string from, string subjectLine, string messageBody) {
            try {
                // create the email object
                MailMessage message = new MailMessage {
                    From = new MailAddress(from),
                    Subject = subjectLine,
                    Body = messageBody
                };
                foreach(string recipient in recipients) {
                    // Each recipient string is parsed as an address and added to the To list.
                    message.To.Add(recipient);
                }
                using(SmtpClient client = new SmtpClient("mail.relay.example")) {
                    client.Send(message);
                }
            }
            catch(Exception exception) {
                MessageBox.Show(string.Format("Unabled to send email message:\r\n\r\n{0}.", exception.Message), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        public static void BuildExcelExtract<T>(IEnumerable<T> data, string filePath) {
            if(string.IsNullOrWhiteSpace(filePath)) {
                throw new ArgumentNullException(filePath, "filepath is null or empty.");
            }

            // A null or empty sequence writes nothing and does not start Excel.
            if(!IsNullOrEmpty(data)) {
                using(var stream = new StreamWriter(filePath)) {
                    // The header comes from the runtime type of the first item. Column names are
                    // upper-cased and each is followed by a tab, so the line ends with a trailing
                    // tab.
                    PropertyInfo[] propertyInfos = data.FirstOrDefault().GetType().GetProperties();
                    foreach(var property in propertyInfos) {
                        stream.Write(property.Name.ToUpper() + "\t");
                    }
                    stream.WriteLine();

                    foreach(var item in data) {
                        // Each row is written from that item's own runtime properties, in the
                        // order reflection returns them; null or whitespace values become empty
                        // cells.
                        PropertyInfo[] properties = item.GetType().GetProperties();
                        foreach(var property in properties) {
                            string columnValue = string.Empty;
                            if(property != null) {
                                var value = property.GetValue(item, null);
                                if(value != null) {
                                    columnValue = value.ToString();
                                }
                            }
                            if(!string.IsNullOrWhiteSpace(columnValue)) {
                                stream.Write(columnValue + "\t");
                            }
                            else {
                                stream.Write("\t");
                            }
                        }
                        stream.WriteLine();
                    }
                }

                // The path is quoted so that paths containing spaces reach Excel.exe as one
                // argument.
                ProcessStartInfo startInfo = new ProcessStartInfo {
                    FileName = "Excel.exe",
                    Arguments = "\"" + filePath + "\""
                };
                try {
                    Process.Start(startInfo);
                }
                catch(Exception exception) {
                    System.Windows.Forms.MessageBox.Show(string.Format("Error: Could not start Microsoft Excel:\r\n\r\n{0}\r\n\r\nPlease ensure that Microsoft Excel is correctly installed.", exception.Message), "Error Launching Microsoft Excel", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Writes the visible columns of a WPF DataGrid as tab-separated text, with upper-cased
        /// headers, and opens the file with Excel.exe.
        /// </summary>
        public static void BuildExcelExtract(System.Windows.Controls.DataGrid dataGrid, string filePath) {
            if(string.IsNullOrWhiteSpace(filePath)) {
                throw new ArgumentNullException(filePath, "filepath is null or empty.");
            }

            if(dataGrid != null && dataGrid.Items.Count > 0) {
                using(var stream = new StreamWriter(filePath)) {
                    for(int i = 0; i < dataGrid.Columns.Count; i++) {
                        if(dataGrid.Columns[i].Visibility == System.Windows.Visibility.Visible) {
                            stream.Write(dataGrid.Columns[i].Header.ToString().ToUpper() + "\t");
                        }
                    }
                    stream.WriteLine();

                    // Rows follow the grid's current item order, which reflects any active sorting
                    // or filtering.
                    for(int i = 0; i < dataGrid.Items.Count; i++) {
                        for(int j = 0; j < dataGrid.Columns.Count; j++) {
                            if(dataGrid.Columns[j].Visibility == System.Windows.Visibility.Visible) {
                                // Each column reads the property it is bound to, in the grid's own column order.
                                PropertyInfo propertyInfo = dataGrid.Items[i].GetType().GetProperty(dataGrid.Columns[j].SortMemberPath ?? string.Empty);
                                string cellValue = string.Empty;
                                // An item whose type lacks the bound property gets an empty cell
                                // instead of an error.
                                if(propertyInfo != null) {
                                    cellValue = Convert.ToString(propertyInfo.GetValue(dataGrid.Items[i], null));
                                }
                                if(!string.IsNullOrWhiteSpace(cellValue)) {
                                    stream.Write(cellValue + "\t");
                                }
                                else {
                                    stream.Write("\t");
                                }
                            }
                        }
                        stream.WriteLine();
                    }
                }

                ProcessStartInfo startInfo = new ProcessStartInfo {
                    FileName = "Excel.exe",
                    Arguments = "\"" + filePath + "\""
                };
                try {
                    Process.Start(startInfo);
                }
                catch(Exception exception) {
                    System.Windows.Forms.MessageBox.Show(string.Format("Error: Could not start Microsoft Excel:\r\n\r\n{0}\r\n\r\nPlease ensure that Microsoft Excel is correctly installed.", exception.Message), "Error Launching Microsoft Excel", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Writes the visible columns of a WinForms DataGridView, taking the cell values as stored
        /// and not as displayed, and opens the file with Excel.exe.
        /// </summary>
        public static void BuildExcelExtract(DataGridView dataGridView, string filePath) {
            if(string.IsNullOrWhiteSpace(filePath)) {
                throw new ArgumentNullException(filePath, "filepath is null or empty.");
            }

            if(dataGridView != null && dataGridView.RowCount > 0) {
                using(var stream = new StreamWriter(filePath)) {
                    for(int i = 0; i < dataGridView.Columns.Count; i++) {
                        if(dataGridView.Columns[i].Visible) {
                            stream.Write(dataGridView.Columns[i].HeaderText.ToUpper() + "\t");
                        }
                    }
                    stream.WriteLine();
                    for(int i = 0; i < dataGridView.Rows.Count; i++) {
                        for(int j = 0; j < dataGridView.Columns.Count; j++) {
                            if(dataGridView.Columns[j].Visible) {
                                // Non-null values are written through their ToString result; null
                                // cells become empty fields.
                                if(dataGridView.Rows[i].Cells[j].Value != null) {
                                    stream.Write(dataGridView.Rows[i].Cells[j].Value + "\t");
                                }
                                else {
                                    stream.Write("\t");
                                }
                            }
                        }
                        stream.WriteLine();
                    }
                }

                ProcessStartInfo startInfo = new ProcessStartInfo {
                    FileName = "Excel.exe",
                    Arguments = "\"" + filePath + "\""
                };
                try {
                    Process.Start(startInfo);
                }
                catch(Exception exception) {
                    MessageBox.Show(string.Format("Error: Could not start Microsoft Excel:\r\n\r\n{0}\r\n\r\nPlease ensure that Microsoft Excel is correctly installed.", exception.Message), "Error Launching Microsoft Excel", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// A List&lt;T&gt; argument selects this overload over the IEnumerable&lt;T&gt; one. Here
        /// the header comes from the declared type T and not from the first item.
        /// </summary>
        public static void BuildExcelExtract<T>(List<T> data, string filePath) {
            if(string.IsNullOrEmpty(filePath)) {
                throw new ArgumentNullException(filePath, "filepath is null or empty.");
            }

            if(data != null && data.Count > 0) {
                PropertyInfo[] propertyInfos = typeof(T).GetProperties();
                List<string> propertyInfo = new List<string>();
                foreach(var property in propertyInfos) {
                    propertyInfo.Add(property.Name);
                }

                var columnNames = propertyInfo.ToArray();
                using(TextWriter tw = new StreamWriter(filePath)) {
                    for(var i = 0; i < columnNames.Length; i++) {
                        tw.Write(columnNames[i].ToUpper() + "\t");
                    }
                    tw.WriteLine();

                    foreach(var row in data) {
                        // Each row still uses its own runtime properties, so a derived item can
                        // produce more columns than the header has.
                        PropertyInfo[] rowInfos = row.GetType().GetProperties();

                        foreach(var item in rowInfos) {
                            if(item.GetValue(row, null) != null) {
                                tw.Write(item.GetValue(row, null) + "\t");
                            }
                            else {
                                tw.Write("\t");
                            }
                        }
                        tw.WriteLine();
                    }
                }
                ProcessStartInfo startInfo = new ProcessStartInfo {
                    FileName = "Excel.exe",
                    Arguments = "\"" + filePath + "\""
                };
                try {
                    Process.Start(startInfo);
                }
                catch(Exception exception) {
                    MessageBox.Show(string.Format("Error: Could not start Microsoft Excel:\r\n\r\n{0}\r\n\r\nPlease ensure that Microsoft Excel is correctly installed.", exception.Message), "Error Launching Microsoft Excel", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        public static bool IsValidURL(string url) {
            ThrowIfNullOrEmpty("url", url);
            bool isValid = true;

            Uri uriResult;
            // A string that does not parse as an absolute URI leaves uriResult null and returns
            // false below.
            Uri.TryCreate(url, UriKind.Absolute, out uriResult);
            // Only an HTTP or HTTPS address can be checked with a HEAD request.
            if(uriResult == null || (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps)) {
                return false;
            }

            try {
                // A HEAD request fetches only the status line and headers, with a five-second
                // timeout.
                var webRequest = WebRequest.Create(url) as HttpWebRequest;
                webRequest.Timeout = 5000; // miliseconds
                webRequest.Method = "HEAD";

                using(var webResponse = webRequest.GetResponse() as HttpWebResponse) {
                    var statusCode = (int)webResponse.StatusCode;
                    // The range is inclusive at both ends through IsBetween, so 100 through 400
                    // all pass.
                    if(statusCode.IsBetween(100, 400)) // Good range
                        isValid = true;
                }
            }
            catch(WebException) {
                // HttpWebRequest throws a WebException for error status codes, timeouts and
                // unreachable hosts, so all of these give false.
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Builds a cache holding one Basic credential for the URL, decrypting the password with
        /// PassKey; the password must therefore have come from Encrypt(password, PassKey).
        /// </summary>
        public static CredentialCache BuildCredentialCache(string url, string userId, string encryptedPassword, string domain) {
            ThrowIfNullOrEmpty("url", url);
            ThrowIfNullOrEmpty("userId", userId);
            ThrowIfNullOrEmpty("encryptedPassword", encryptedPassword);
            ThrowIfNullOrEmpty("domain", domain);

            CredentialCache credCachePermission = new CredentialCache();
            // The credential applies to requests whose URI starts with this URL prefix.
            credCachePermission.Add(new Uri(url), "Basic", new NetworkCredential(userId, Decrypt(encryptedPassword, PassKey), domain));
            return credCachePermission;
        }

        /// <summary>
        /// Keeps only ASCII letters, digits, underscores and periods: "a-b c.d" becomes "abc.d".
        /// Null or whitespace gives an empty string.
        /// </summary>
        public static string RemoveSpecialCharacters(string value) {
            string result = string.Empty;
            if(!string.IsNullOrWhiteSpace(value)) {
                result = Regex.Replace(value, @"[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
            }
            return result;
        }

        /// <summary>
        /// Keeps only digits and periods, so "-1,234.5 kg" becomes "1234.5"; signs and group
        /// separators are removed too.
        /// </summary>
        public static string RemoveAlphaCharacters(string value) {
            string result = string.Empty;
            if(!string.IsNullOrWhiteSpace(value)) {
                result = Regex.Replace(value, @"[^0-9.]", "");
            }
            return result;
        }

        /// <summary>
        /// Shortens the full name of a generic Collection type to its element type name; other
        /// names are returned unchanged.
        /// </summary>
        public static string FormatTypeName(string fullName) {
            string result = string.Empty;
            if(!string.IsNullOrWhiteSpace(fullName)) {
                if(fullName.Contains("Collection`1")) {
                    string part1 = "Collection<";
                    // For "System.Collections.ObjectModel.Collection`1[[System.String, mscorlib,
                    // ...]]", splitting at '[' gives the type name, an empty string and
                    // "System.String, mscorlib, ...", so index 2 holds the element type name.
                    string part2 = fullName.Split(@"[".ToCharArray())[2];

                    // Cutting at the first comma leaves "System.String", giving
                    // "Collection<System.String>".
                    result = part1 + part2.Split(@",".ToCharArray())[0] + ">";
                }
                else {
                    result = fullName;
                }
            }
            return result;
        }

        /// <summary>
        /// For example, "ab".Repeat(3) returns "ababab". A whitespace-only value such as " " throws
        /// because of the guard, and a negative count throws from Enumerable.Repeat.
        /// </summary>
        public static string Repeat(this string value, int repeat) {
            ThrowIfNullOrEmpty("value", value);
            return string.Concat(Enumerable.Repeat(value, repeat));
        }

        /// <summary>
        /// For example, '-'.Repeat(4) returns "----"; a count of 0 gives an empty string.
        /// </summary>
        public static string Repeat(this char value, int repeat) {
            return string.Concat(Enumerable.Repeat(value, repeat));
        }

        /// <summary>
        /// The digits-and-periods copy is used only to check that some number is present; the
        /// original text is what gets converted. For example, "12.5" gives 12.5, "abc" gives 0, and
        /// "12 kg" throws inside the try and so gives 0.
        /// </summary>
        public static double SafeConvertToDouble(this string value, System.Globalization.CultureInfo currentCulture) {
            double result = 0;
            try {
                if(!string.IsNullOrWhiteSpace(value)) {
                    string val = RemoveAlphaCharacters(value);
                    if(!string.IsNullOrWhiteSpace(val)) {
                        result = Convert.ToDouble(value, currentCulture);
                    }
                }
            }
            catch(Exception) { }
            return result;
        }

        /// <summary>
        /// Parses as int with the current culture's defaults and returns it as a double; text that
        /// does not parse, or overflows, gives 0.
        /// </summary>
        public static double SafeConvertToInt(this string value) {
            int result = 0;
            int.TryParse(value, out result);
            return result;
        }

        public static double SafeConvertToLong(this string value, System.Globalization.CultureInfo currentCulture) {
            long result = 0;
            // Only a leading sign and a decimal point are allowed, so "12.0" gives 12, while
            // "12.5" and " 12" do not parse and give 0.
            long.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, currentCulture, out result);
            return result;
        }

        /// <summary>
        /// Returns the exception's own message followed by each inner exception's message,
        /// outermost first; a null exception gives an empty list.
        /// </summary>
        public static List<string> AllMessages(this Exception exception) {
            List<string> messages = new List<string>();
            if(exception != null) {
                messages.Add(exception.Message);
                messages.AddRange(AllInnerMessages(exception));
            }
            return messages;
        }

        /// <summary>
        /// Joins all messages with CRLF; a null exception gives an empty string.
        /// </summary>
        public static string AllMessagesTextFormat(this Exception exception) {
            return string.Join("\r\n", AllMessages(exception).ToArray());
        }

        /// <summary>
        /// Recurses down the InnerException chain, adding one message per level.
        /// </summary>
        private static List<string> AllInnerMessages(this Exception exception) {
            List<string> messages = new List<string>();
            if(exception.InnerException != null) {
                messages.Add(exception.InnerException.Message);
                messages.AddRange(AllInnerMessages(exception.InnerException));
            }
            return messages;
        }

        /// <summary>
        /// Sets Hidden, which keeps the control's space in the layout.
        /// </summary>
        public static void HideControl(this System.Windows.Controls.Control control) {
            control.Visibility = BoolToVisibility(false);
        }

        public static void ShowControl(this System.Windows.Controls.Control control) {
            control.Visibility = BoolToVisibility(true);
        }

        /// <summary>
        /// True shows the control; false hides it but keeps its layout space.
        /// </summary>
        public static void DisplayControl(this System.Windows.Controls.Control control, bool show) {
            control.Visibility = BoolToVisibility(show);
        }

        /// <summary>
        /// Adds the items one at a time through ICollection.Add; a null source or destination does
        /// nothing.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> destination, IEnumerable<T> source) {
            if(source != null && destination != null) {
                foreach(T item in source) {
                    destination.Add(item);
                }
            }
        }

        /// <summary>
        /// Lazily yields the first element for each key, in source order, and skips later elements
        /// whose key has already been seen. Enumerating the result twice repeats the work with a
        /// new set.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) {
            var seenKeys = new HashSet<TKey>();
            foreach(TSource element in source) {
                if(seenKeys.Add(keySelector(element))) {
                    yield return element;
                }
            }
        }

        public static void Refresh(this System.Windows.UIElement uiElement) {
            // Dispatcher.Invoke blocks until the empty action runs at Render priority, so pending
            // work at that priority or higher, including rendering, is processed first.
            uiElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, EmptyDelegate);
        }

        /// <summary>
        /// Null counts as empty; otherwise only the first element is requested, and the enumerator
        /// is disposed.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) {
            if(source != null) {
                using(IEnumerator<T> enumerator = source.GetEnumerator()) {
                    return !enumerator.MoveNext();
                }
            }
            return true;
        }

        /// <summary>
        /// Both bounds are inclusive: 5.IsBetween(1, 5) is true.
        /// </summary>
        public static bool IsBetween<T>(this T value, T low, T high) where T : IComparable<T> {
            return value.CompareTo(low) >= 0 && value.CompareTo(high) <= 0;
        }

        public static bool IsNullOrWhiteSpace(this string value) {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// A null list gives an empty collection; the items are copied into a new Collection, so
        /// later changes to the list do not affect it.
        /// </summary>
        public static Collection<T> ToCollection<T>(this List<T> items) {
            Collection<T> result = new Collection<T>();
            if(items != null) {
                for(int i = 0; i < items.Count; i++) {
                    result.Add(items[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies any sequence into a new Collection; a null sequence gives an empty one.
        /// </summary>
        public static Collection<T> ToCollection<T>(this IEnumerable<T> items) {
            Collection<T> result = new Collection<T>();
            if(items != null) {
                foreach(var item in items) {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the items into a new ObservableCollection, or returns an empty one when the
        /// sequence is null.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items) {
            ObservableCollection<T> result = new ObservableCollection<T>();
            if(items != null) {
                foreach(var item in items) {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies an object graph by serializing it to memory with BinaryFormatter and
        /// deserializing it again, so every type in the graph must be serializable.
        /// </summary>
        public static T DeepClone<T>(this T source) {
            // The check uses the declared type T, not the runtime type, and it runs before the
            // null check, so a null of a non-serializable type still throws.
            if(!typeof(T).IsSerializable) {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            if(ReferenceEquals(source, null)) {
                return default(T);
            }

            IFormatter formatter = new BinaryFormatter();
            using(Stream stream = new MemoryStream()) {
                formatter.Serialize(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Turns on WinForms double buffering through the non-public DoubleBuffered property. The
        /// change is skipped in Remote Desktop sessions, where the control is left as it is.
        /// </summary>
        public static void DoubleBuffer(this System.Windows.Forms.Control control) {
            if(!System.Windows.Forms.SystemInformation.TerminalServerSession) {
                System.Reflection.PropertyInfo propInfo = typeof(System.Windows.Forms.Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                propInfo.SetValue(control, true, null);
            }
        }
    }
}
