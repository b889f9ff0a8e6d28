/*
 * Loads images and icons embedded in this assembly, and opens paths through the shell.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace ADA.Library
{
    public class Common
    {
        public static Bitmap GetResourceImage(string name)
        {
            // Names are bare: GetResourceIcon("ADA") reads the resource ADA.Resources.ADA.ico.
            return new Bitmap(typeof(Common).Assembly.GetManifestResourceStream("ADA.Resources." + name + ".png"));
        }

        public static Icon GetResourceIcon(string name)
        {
            return new Icon(typeof(Common).Assembly.GetManifestResourceStream("ADA.Resources." + name + ".ico"));
        }

        public static void StartPath(string path)
        {
            try
            {
                // Failures are logged rather than thrown, so a bad path or a missing handler does
                // not stop the caller.
                Process.Start(path);
            }
            catch (Exception ex)
            {
                Statics.DebugOut("StartPath: " + path + ": " + ex.Message);
            }
        }
    }
}
