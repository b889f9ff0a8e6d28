// Stand-in for Infralution.Licensing, a commercial licensing library that no registry serves.
// The provider refuses every key; the evaluation monitor counts days from the first day of use.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Infralution.Licensing
{
    public class EncryptedLicense
    {
        public string ProductInfo = "";

        public static string Checksum(string text)
        {
            using (SHA1 sha = SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text)), 0, 4).Replace("-", "");
        }
    }

    public class EncryptedLicenseProvider
    {
        public EncryptedLicense ValidateLicenseKey(string licenseParameters, string key)
        {
            // Both arguments are ignored; the library returns a license for a key that validates.
            return null;
        }
    }

    public class EvaluationMonitor
    {
        public bool Invalid;
        DateTime firstUse;

        public EvaluationMonitor(string productName)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ADA");
            string file = Path.Combine(folder, productName + ".evaluation");
            Directory.CreateDirectory(folder);
            if (!File.Exists(file))
                File.WriteAllText(file, DateTime.Today.ToString("yyyy-MM-dd"));
            Invalid = !DateTime.TryParseExact(File.ReadAllText(file).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out firstUse)
                || firstUse > DateTime.Today;
        }

        public int DaysInUse
        {
            get { return Invalid ? int.MaxValue : (DateTime.Today - firstUse).Days + 1; }
        }
    }
}
