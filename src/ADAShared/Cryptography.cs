/*
 * Encrypts strings with Windows data protection for the current user and carries them as Base64
 * text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ADAShared
{
    public class Cryptography
    {
        public string Encrypt(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        public string Decrypt(string text)
        {
            try
            {
                // Bad Base64, or data protected for another user, gives "" instead of an
                // exception.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
