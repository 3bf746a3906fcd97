/*
 * The library's own resources. FileNotFound is the blank placeholder picture used where no image or
 * icon can be had; it is embedded from FileNotFound.png beside this file.
 */
using System.Drawing;

namespace CommonUtilities.Properties {
    internal class Resources {
        internal static Bitmap FileNotFound {
            get {
                // The stream stays open because a Bitmap reads from it for as long as it lives.
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("CommonUtilities.Properties.FileNotFound.png"));
            }
        }
    }
}
