using System;
using System.Security.Cryptography;

namespace controls.alvirex
{
    public static class constants
    {
        /// <summary>True once the tools' admin has logged in (frmLogin).</summary>
        public static bool isToolsGlobalAdmin = false;

        /// <summary>The tools' admin password ("admin"), stored as HashPassword stores it.</summary>
        public static string hashAdmin = "+UYkwozDdN65I3+VtNbbMg==:312rSdqC4dOA5BLxrBRCFLx3iwySUiYcZfV4zktkW0Q=";

        /// <summary>Token sent with every call to the registration service.</summary>
        public static string WSpassword = "";

        /// <summary>A password as it is stored: "salt:hash", a new random salt and its PBKDF2-SHA256 hash in Base64.</summary>
        public static string HashPassword(string password)
        {
            byte[] salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            return HashPassword(password, Convert.ToBase64String(salt));
        }

        /// <summary>True when password is the one that stored was made from; false for no stored value.</summary>
        public static bool VerifyPassword(string password, string stored)
        {
            int colon = (stored ?? "").IndexOf(':');
            return colon > 0 && HashPassword(password, stored.Substring(0, colon)) == stored;
        }

        static string HashPassword(string password, string salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256))
                return salt + ":" + Convert.ToBase64String(pbkdf2.GetBytes(32));
        }
    }
}
