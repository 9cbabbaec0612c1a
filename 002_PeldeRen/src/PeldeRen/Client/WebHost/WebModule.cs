/*
 * Sets up a Nancy module that enables forms authentication, registers comment, player, item,
 * cover-image and subtitle routes, and supplies helpers for stream tokens and comment rows.
 * CreateStreamToken encrypts and MACs a string through EncryptText, and IsTokenValid reverses that
 * through DecryptText. All three share keys made once per process in the static constructor, so
 * tokens issued before a restart no longer validate. Comment items become arrays whose mode and
 * text pass through TextModeToCode and ConvertChineseString.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Zensatec.ClientModel.Cache;
using Torlatro.DmEngine;
using Nancy;
using Nancy.Authentication.Forms;
using Zensatec.Configuration;

namespace PeldeRen.Client.WebHost
{
    public partial class WebModule : NancyModule
    {
        private static byte[] AesKey;
        private static byte[] AesIv;
        private static byte[] MacKey;

        /// <summary>
        /// Runs once before the module is first used; the random AES key and the separate 32-byte
        /// HMAC key exist only in memory.
        /// </summary>
        static WebModule()
        {
            using (var cipher = Aes.Create())
            {
                cipher.GenerateKey();
                cipher.GenerateIV();
                AesKey = cipher.Key;
                AesIv = cipher.IV;
            }

            MacKey = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(MacKey);
        }

        public WebModule(IUserMapper userMapper)
        {
            var formsAuthenticationConfiguration =
                new FormsAuthenticationConfiguration
                {
                    RedirectUrl = "~/login",
                    UserMapper = userMapper
                };
            FormsAuthentication.Enable(this, formsAuthenticationConfiguration);

            // Appended after the hook that forms authentication adds, so Context.CurrentUser is
            // already resolved when CheckAuthentication runs.
            Before.AddItemToEndOfPipeline(CheckAuthentication);

            AddLibraryRoutes();
            Get[LookupString(18954), true] = (parameters, token) => GetComments(parameters);
            Get[LookupString(18980), true] = (parameters, token) => Player(parameters);
            // The chained assignment registers the same handler under two paths.
            Get[LookupString(19006), true] = Get["/QuickInfo/{id}", true] = (parameters, token) => GetVideoItemById(parameters);
            Get[LookupString(19046), true] = (parameters, token) => GetCoverImage(parameters);
            Post[LookupString(19046), true] = HandleAsync;
            // The player page links its subtitles and comments by the video's id and without the API
            // token, so they answer here, outside the API module's path and token check.
            Get["/api/subtitle", true] = (parameters, token) => new ApiModule { Context = Context }.GetSubtitles(new { filename = (string)Request.Query.path });
            Get["/api/comment/{id}/source.xml", true] = (parameters, token) => GetCommentsById(parameters);
        }

        private static string PreferNonBlank(object a, object b)
        {
            // Both arguments are cast to string; b is returned whenever a is null, empty or
            // whitespace.
            if (string.IsNullOrWhiteSpace((string)a)) return (string)b;
            else return (string)a;
        }

        /// <summary>
        /// Valid only if the unescaped token decrypts and splits into exactly two '|' fields: a
        /// hash matching the file's ignoring case, and an expiry in Unix seconds that has not
        /// passed.
        /// </summary>
        private static bool IsTokenValid(LibraryFile a, string b)
        {
            if (a == null) return false;
            if (string.IsNullOrWhiteSpace(b)) return false;
            var text = DecryptText(Uri.UnescapeDataString(b));
            if (text == null) return false;
            var items = text.Split('|');
            if (items.Length != 2) return false;
            if (!string.Equals(a.Hash, items[0], StringComparison.InvariantCultureIgnoreCase)) return false;
            var expireTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(long.Parse(items[1]));
            if (DateTime.UtcNow > expireTime) return false;
            return true;
        }

        private static string CreateStreamToken(LibraryFile a)
        {
            // Lifetime is three times the duration, with 1800 when unknown: a null duration gives
            // 5400 seconds, a 600-second file gives 1800.
            var duration = a.Duration ?? 1800;
            var expireTime = DateTime.UtcNow.AddSeconds(duration * 3);
            var timestamp = (long)(expireTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            return Uri.EscapeDataString(EncryptText(string.Format(LookupString(19072), a.Hash, timestamp)));
        }

        /// <summary>
        /// Output is Base64 of IV, then ciphertext, then an HMAC-SHA256 computed over IV and
        /// ciphertext together.
        /// </summary>
        private static string EncryptText(string a)
        {
            using (var cipher = Aes.Create())
            {
                cipher.Key = AesKey;
                // A fresh IV per call makes equal inputs yield different tokens.
                cipher.GenerateIV();
                var iv = cipher.IV;
                var bytes = Encoding.UTF8.GetBytes(a);
                byte[] encrypted;
                using (var encrypt = cipher.CreateEncryptor())
                    encrypted = encrypt.TransformFinalBlock(bytes, 0, bytes.Length);

                var data = new byte[iv.Length + encrypted.Length];
                Buffer.BlockCopy(iv, 0, data, 0, iv.Length);
                Buffer.BlockCopy(encrypted, 0, data, iv.Length, encrypted.Length);

                byte[] mac;
                using (var hmac = new HMACSHA256(MacKey))
                    mac = hmac.ComputeHash(data);

                var result = new byte[data.Length + mac.Length];
                Buffer.BlockCopy(data, 0, result, 0, data.Length);
                Buffer.BlockCopy(mac, 0, result, data.Length, mac.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// Every byte of y is compared even after a mismatch, so run time does not depend on where
        /// the bytes differ; x must hold offset plus y.Length bytes.
        /// </summary>
        private static bool FixedTimeEquals(byte[] x, int offset, byte[] y)
        {
            var diff = 0;
            for (var i = 0; i < y.Length; i++)
                diff |= x[offset + i] ^ y[i];
            return diff == 0;
        }

        private static string DecryptText(string a)
        {
            using (var cipher = Aes.Create())
            {
                cipher.Key = AesKey;
                var bytes = Convert.FromBase64String(a);
                var ivLength = cipher.BlockSize / 8;
                const int macLength = 32;
                // With a 128-bit block this needs at least 64 bytes: IV, one cipher block and the
                // 32-byte MAC.
                if (bytes.Length < ivLength + macLength + ivLength)
                    return null;

                var dataLength = bytes.Length - macLength;
                byte[] mac;
                using (var hmac = new HMACSHA256(MacKey))
                    mac = hmac.ComputeHash(bytes, 0, dataLength);
                // The MAC is checked before any decryption, so altered data returns null without
                // reaching the decryptor.
                if (!FixedTimeEquals(bytes, dataLength, mac))
                    return null;

                var iv = new byte[ivLength];
                Buffer.BlockCopy(bytes, 0, iv, 0, ivLength);
                cipher.IV = iv;
                using (var dencrypt = cipher.CreateDecryptor())
                {
                    // Ciphertext lies between the leading IV and the trailing MAC.
                    return Encoding.UTF8.GetString(dencrypt.TransformFinalBlock(bytes, ivLength, dataLength - ivLength));
                }
            }
        }

        private Response CheckAuthentication(NancyContext ctx)
        {
            // Returning null lets the request continue down the pipeline.
            if (!GlobalConfig.WebHost.Config.EnableWebAuthentication)
                return null;
            var userGuid = Context.CurrentUser?.UserName;
            // A user whose name equals this looked-up string is logged out and redirected instead
            // of being served.
            if (userGuid == LookupString(18790))
                return this.LogoutAndRedirect(LookupString(15562));
            return null;
        }

        /// <summary>
        /// Row order is time, mode code, color, user ID, then the converted message.
        /// </summary>
        private object[] BuildItemRow(DmItem item)
        {
            return new object[]
            {
                item.Time,
                TextModeToCode(item.Mode),
                item.Color,
                item.UserID,
                ConvertChineseString(item.Message)
            };
        }

        private string ConvertChineseString(string a)
        {
            // Mode 1 converts to simplified, mode 2 to traditional; any other value leaves the
            // text unchanged.
            switch (GlobalConfig.CommentAppearance.Config.ChsConvertMode)
            {
                case 1:
                    return (string)ToSimplifiedChinese(a);
                case 2:
                    return (string)ToTraditionalChinese(a);
            }

            return a;
        }

        private int TextModeToCode(TextMode mode)
        {
            // Bottom maps to 2, Top to 1, and every other mode to 0.
            switch (mode)
            {
                case TextMode.Bottom:
                    return 2;
                case TextMode.Top:
                    return 1;
            }

            return 0;
        }

        private TextMode CodeToTextMode(int a)
        {
            // Inverse of TextModeToCode, with unknown codes falling back to Normal.
            switch (a)
            {
                case 1:
                    return TextMode.Top;
                case 2:
                    return TextMode.Bottom;
                default:
                    return TextMode.Normal;
            }
        }

        internal static string LookupString(int id)
        {
            return Resources2.StringResources.GetString(id);
        }
    }
}
