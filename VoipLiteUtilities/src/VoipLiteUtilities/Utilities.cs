/*
 * Static helpers shared across the client: delayed actions, string truncation, SHA hashing to
 * lowercase hex and enum parsing. Others convert language codes, look up brand-dependent cookies,
 * links and data folders, and map string user IDs to numbers and back. There is also a reversible
 * byte encoding for log text and a URL query builder. The brand-dependent helpers read
 * LiteAppEnv.SvcType at call time. StringExt adds a search for every non-overlapping occurrence of
 * a substring.
 */
using System.Security.Cryptography;
using System.Text;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;

namespace VoipLiteUtilities
{
    public static class Utilities
    {
        /// <summary>
        /// Waits the given delay, then runs the action on whatever thread resumes the method. A
        /// null action only waits.
        /// </summary>
        public static async Task Execute(Action action, int timeoutInMilliseconds)
        {
            await Task.Delay(timeoutInMilliseconds);
            action?.Invoke();
        }

        /// <summary>
        /// If maxLength is 10, <br/>
        /// *이(가) 10자보다 짧다면: (문장 그대로) <br/>
        /// *이(가) 10자보다 길다면: {*의 10자}{tail}
        /// </summary>
        public static string TruncateIfTooLong(this string value, int maxLength, string tail)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // The tail is not counted in maxLength: "abcdefghijkl" with maxLength 10 and tail
            // "..." becomes "abcdefghij...", which is 13 characters.
            return value.Length <= maxLength ? value : string.Concat(value.AsSpan(0, maxLength), tail);
        }

        /// <summary>
        /// 지정된 길이로 문자열을 자르고, 생략 텍스트로 대체합니다.
        /// </summary>
        /// <param name="text">원본 문자열</param>
        /// <param name="maxLength">최대 허용 길이</param>
        /// <param name="replacedText">생략 텍스트 (기본값: "...")</param>
        /// <returns>지정된 길이로 자른 문자열</returns>
        public static string TruncateTextInMiddle(this string text, int maxLength, string replacedText = "...")
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            if (text.Length <= maxLength)
            {
                return text;
            }

            // The result is exactly maxLength long, and the odd character goes to the end part.
            // For example, 20 characters with maxLength 10 and "..." give partLength 7, so 3
            // leading and 4 trailing characters sit around the dots.
            int partLength = maxLength - replacedText.Length;
            int firstPartLength = partLength / 2;
            int lastPartLength = partLength - firstPartLength;

            return text.Substring(0, firstPartLength) + replacedText + text.Substring(text.Length - lastPartLength);
        }

        public static string Sha512(string input)
        {
            // Null or empty input returns an empty string, not the hash of an empty string. Sha256
            // below does the same.
            if (string.IsNullOrEmpty(input))
            {
                return "";
            }

            using (SHA512 hash = SHA512.Create())
            {
                return ComputeHash(hash, input);
            }
        }

        public static string Sha256(string randomString)
        {
            if (string.IsNullOrEmpty(randomString))
            {
                return "";
            }

            using (SHA256 sha256 = SHA256.Create())
            {
                return ComputeHash(sha256, randomString);
            }
        }

        private static string ComputeHash(HashAlgorithm hash, string input)
        {
            // Convert the input string to a byte array and compute the hash
            byte[] data = hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes and create a string
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data and format each one as a hexadecimal string
            foreach (var dataByte in data)
            {
                // Two lowercase hex digits per byte, so SHA-512 yields 128 characters and SHA-256
                // yields 64.
                sBuilder.Append(dataByte.ToString("x2"));
            }

            // Return the hexadecimal string
            return sBuilder.ToString();
        }

        public static T ToEnum<T>(this string value, T defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            object result;
            // The non-generic Enum.TryParse is case-sensitive here and also accepts numeric text,
            // so "5" converts even when no member has that value. Text it cannot parse gives
            // defaultValue.
            var hasValidEnum = Enum.TryParse(typeof(T), value, out result);

            if (hasValidEnum && result != null)
            {
                return (T)result;
            }

            return defaultValue;
        }

        public static string GetWorksLoc(bool bSupportNCS = false)
        {
            string worksLoc = "";

            // For NCS the cookie lookup is skipped and the result is empty, unless the caller
            // passes true.
            if (!bSupportNCS && LiteAppEnv.SvcType == ServiceReleaseType.ServiceTypeNCS)
            {
                // NCS는 지원하지 않음
                return worksLoc;
            }

            string[] cookieNames =
                {
                    "WORKS_RE_LOC",
                    "WORKS_LOC"
                };

            // WORKS_RE_LOC wins over WORKS_LOC. The second cookie is read only when the first is
            // empty, and if both are empty the empty value is returned.
            foreach (var name in cookieNames)
            {
                worksLoc = HttpRequest.GetCookieValue(name);
                if (!string.IsNullOrEmpty(worksLoc))
                {
                    break;
                }
            }

            return worksLoc;
        }

        /// <summary>
        /// Maps app message-set names to web locale codes by substring match, checked in this
        /// order. Null or anything unmatched gives "en_US".
        /// </summary>
        public static string ConvertToWebLanguage(string appLanguage)
        {
            string strWebLanguage = "en_US";
            if (appLanguage == null)
            {
                strWebLanguage = "en_US";
            }
            else if (appLanguage.Contains("LangMessageEn"))
            {
                strWebLanguage = "en_US";
            }
            else if (appLanguage.Contains("LangMessageKo"))
            {
                strWebLanguage = "ko_KR";
            }
            else if (appLanguage.Contains("LangMessageCn"))
            {
                strWebLanguage = "zh_CN";
            }
            else if (appLanguage.Contains("LangMessageTw"))
            {
                strWebLanguage = "zh_TW";
            }
            else if (appLanguage.Contains("LangMessageJa"))
            {
                strWebLanguage = "ja_JP";
            }

            return strWebLanguage;
        }

        public static string ConvertLanguageString(string fullLanguage)
        {
            // Reverse of ConvertToWebLanguage: "ja_JP" gives "LangMessageJa", which converts back
            // to "ja_JP". Empty or unmatched input gives "LangMessageEn".
            string shortLanguage = "LangMessageEn";

            if (string.IsNullOrEmpty(fullLanguage))
            {
                return shortLanguage;
            }

            if (fullLanguage.Contains("en_US"))
            {
                shortLanguage = "LangMessageEn";
            }
            else if (fullLanguage.Contains("ja_JP"))
            {
                shortLanguage = "LangMessageJa";
            }
            else if (fullLanguage.Contains("ko_KR"))
            {
                shortLanguage = "LangMessageKo";
            }
            else if (fullLanguage.Contains("zh_CN"))
            {
                shortLanguage = "LangMessageCn";
            }
            else if (fullLanguage.Contains("zh_TW"))
            {
                shortLanguage = "LangMessageTw";
            }

            return shortLanguage;
        }

        /// <summary>
        /// NCS gets its own guide host, and every other brand shares one.
        /// </summary>
        public static Uri GetMMGuideLink()
        {
            if (LiteAppEnv.IsEnvNcs())
            {
                return new Uri("https://docs-ncs.intranet.example/ms-cs-guide");
            }
            else
            {
                return new Uri("https://docs.cloudoffice.example/ms-cs-guide");
            }
        }

        /// <summary>
        /// Holds the synthetic numbers created for IDs that do not parse as a nonzero long, each
        /// mapped back to its original text.
        /// </summary>
        private static Dictionary<long, string> _tempIDMap = new Dictionary<long, string>();

        public static string ConvertToUserID(long userNo)
        {
            // A number with no entry is treated as a real numeric ID and comes back as its decimal
            // text.
            if (_tempIDMap.ContainsKey(userNo))
            {
                return _tempIDMap[userNo];
            }
            else
            {
                return userNo.ToString();
            }
        }

        public static long ConvertToUserNo(string userID)
        {
            long userNo;
            bool success = long.TryParse(userID, out userNo);

            // IDs that parse as a nonzero number pass straight through. Everything else, including
            // "0", is looked up by value first, so the same ID keeps getting the same number.
            if (!success || (userNo == 0))
            {
                foreach (var pair in _tempIDMap)
                {
                    if (pair.Value == userID)
                    {
                        userNo = pair.Key;
                        break;
                    }
                }

                if (userNo == 0)
                {
                    // A new ID gets the current Unix time in milliseconds, stepped up by one while
                    // that slot holds a different ID. For example, if time T already belongs to
                    // "a", then "b" gets T+1.
                    userNo = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

                    while (_tempIDMap.ContainsKey(userNo) && _tempIDMap[userNo] != userID)
                    {
                        ++userNo;
                    }
                    _tempIDMap.TryAdd(userNo, userID);
                }
            }

            return userNo;
        }


        /// <summary>
        /// Single key byte used by EncryptLogStr. DecryptLogStr reads the key from the buffer
        /// instead of from this field.
        /// </summary>
        static byte EncryptKey = 0xA1;
        /// <summary>
        /// Layout: a 4-byte little-endian length of the UTF-8 text, then the key byte, then each
        /// text byte XORed with the key. For example, "ab" becomes 7 bytes starting 02 00 00 00.
        /// </summary>
        public static byte[] EncryptLogStr(string log_str)
        {
            byte[] log_str_bin = Encoding.UTF8.GetBytes(log_str);
            int loglen = log_str_bin.Length;
            int int_len = 4;
            int log_encrypted_buffer_len = int_len + 1 + loglen;
            int index = 0;
            int nIdx = 0;
            byte[] log_encrypted_buffer = new byte[log_encrypted_buffer_len];
            // uncompressed data length (32)
            for (nIdx = 0; nIdx < int_len; nIdx++) log_encrypted_buffer[index++] = (byte)((loglen >> (8 * nIdx)) & 0xff);
            // encrypt key (8)
            log_encrypted_buffer[index++] = EncryptKey;
            // uncompressed data (any)
            for (nIdx = 0; nIdx < loglen; nIdx++) log_encrypted_buffer[index++] = (byte)(log_str_bin[nIdx] ^ EncryptKey);

            return log_encrypted_buffer;
        }

        public static string DecryptLogStr(byte[] log_str_encrypt)
        {
            // Anything shorter than the 5-byte header yields an empty string. The length prefix is
            // not read: the payload is every byte after the key, and NUL characters are removed
            // from the decoded text.
            if (log_str_encrypt.Length < 5)
            {
                return "";
            }

            byte encryptKey = log_str_encrypt[4];
            int dataLen = log_str_encrypt.Length - 5;
            byte[] dataBytes = new byte[dataLen];

            for (int i = 0; i < dataLen; i++)
            {
                byte encryptedByte = log_str_encrypt[i + 5];
                dataBytes[i] = (byte)(encryptedByte ^ encryptKey);
            }

            return Encoding.UTF8.GetString(dataBytes).Replace("\0", "");
        }

        public static string GetDataRootDir()
        {
            string basePath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string appPath;
            switch (LiteAppEnv.SvcType)
            {
                case ServiceReleaseType.ServiceTypeNCS:
                    appPath = "\\FenraVik\\FenraVikOne\\";
                    break;

                case ServiceReleaseType.ServiceTypeEvraRo:
                    appPath = "\\FenraVik\\FenraVikOneW\\";
                    break;

                case ServiceReleaseType.ServiceTypeRenlarenWORKS:
                    appPath = "\\FenraVik\\RenlarenWorks\\";
                    break;

                case ServiceReleaseType.ServiceTypePublicRenlarenWORKS:
                    appPath = "\\FenraVik\\PublicRenlarenWorks\\";
                    break;

                default:
                    appPath = "";
                    break;
            }

            // The leading backslash is trimmed because Path.Combine drops basePath when the second
            // part is rooted. An unknown brand combines with "" and returns the base folder
            // itself.
            return System.IO.Path.Combine(basePath, appPath.TrimStart('\\'));
        }

        public static string BuildUrlWithQueryString(string basePath, Dictionary<string, string> queryParams)
        {
            var builder = new UriBuilder(basePath);
            builder.Query = string.Join("&", queryParams.Select(p => $"{p.Key}={p.Value}")); // URI-encoding을 수행하지 않음        
            return builder.Uri.AbsoluteUri;
        }
    }

    public static class StringExt
    {
        public static List<int> AllIndexesOf(this string value, string substr, StringComparison comparisonType)
        {
            var indexes = new List<int>{};
            // An empty substr would match at the same index forever, so it returns an empty list
            // instead.
            if (string.IsNullOrEmpty(substr))
            {
                return indexes;
            }
            var index = 0;
            while(true){
                index = value.IndexOf(substr, index, comparisonType);
                if (index == -1)
                    return indexes; indexes.Add(index);
            
                // Skipping past the whole match keeps the results non-overlapping: "aaaa" searched
                // for "aa" gives [0, 2].
                index += substr.Length;
            }
         }

        public const string backSlash = "\\";
    }
 }
