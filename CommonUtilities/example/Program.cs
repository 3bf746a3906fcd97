/*
 * Example use of CommonUtilities: lists the lines of the given text, encrypts and decrypts it with a
 * pass key, turns it into XML and counts the files under the given folder.
 * Usage: Example.exe [text] [folder]
 */
using System;
using System.Collections.Generic;
using CommonUtilities;

namespace CommonUtilities.Example {
    class Program {
        static void Main(string[] args) {
            string text = args.Length > 0 ? args[0] : "[Display]\niSize W=1280\n\nbFull Screen=1";
            string folder = args.Length > 1 ? args[1] : Environment.CurrentDirectory;

            Console.WriteLine("Lines: " + string.Join(" | ", Utilities.TextDataToList(text, true) ?? new List<string>()));
            string passKey = Utilities.GenerateAPassKey("example");
            string encrypted = Utilities.Encrypt(text, passKey);
            Console.WriteLine("Encrypted: " + encrypted);
            Console.WriteLine("Decrypted again: " + (Utilities.Decrypt(encrypted, passKey) == text));
            Console.WriteLine("XML: " + Utilities.SerializeObjectToXMLString(text.Split('\n')));
            Console.WriteLine("Files under {0}: {1} in {2} folders, {3} bytes",
                              folder,
                              Utilities.GetDirectoryFileCount(folder),
                              Utilities.CountSubfolders(folder),
                              Utilities.GetDirectorySize(folder));
        }
    }
}
