/*
 * Names an image by the lowercase hex SHA-1 of its PNG encoding.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

namespace ADAShared
{
    public class Common
    {
        public static string HashFromImage(Image image)
        {
            using (MemoryStream png = new MemoryStream())
            using (SHA1 sha = SHA1.Create())
            {
                image.Save(png, ImageFormat.Png);
                // BitConverter gives "AB-0C-..."; removing the dashes and lowering the case yields
                // 40 hex characters such as "ab0c...".
                return BitConverter.ToString(sha.ComputeHash(png.ToArray())).Replace("-", "").ToLower();
            }
        }
    }
}
