using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Net;

namespace Com.Ralnolor.Common
{
    public static class Util
    {
        private static readonly RNGCryptoServiceProvider RNG = new RNGCryptoServiceProvider();

        /**
         * 集合是否是空的
         * @param collection
         * @return boolean
         */
        public static bool isEmpty(ICollection collection)
        {
            return null == collection || 0 == collection.Count;
        }

        /**
         * 集合是否是非空的
         * @param collection
         * @return boolean
         */
        public static bool isNotEmpty(ICollection collection)
        {
            return null != collection && collection.Count > 0;
        }

        /**
         * 把 input 从 小数点开始格式化成两位
         * 
         * <pre>
         *    "12" -> "12.00"
         *    "12.3" -> "12.30"
         *    "12.34" -> "12.34"
         *    "12.345" -> "12.34"
         * </pre>
         * 
         * @param input
         * @return
         */
        public static String formatPrice(String input)
        {
            // Null, empty or whitespace-only input gives "" instead of a price.
            if (isBlank(input))
            {
                return "";
            }

            int index = input.IndexOf('.');
            if (index < 0)
            {
                return String.Format("{0}.00", input);
            }

            // count is the dot plus the digits after it, for example "12.3" gives 5 - 2 = 3. It is
            // never 0, because index is less than Length.
            int count = input.Length - index;
            if (0 == count)
            {
                return String.Format("{0}.00", input);
            }
            else if (1 == count)
            {
                return String.Format("{0}00", input);
            }
            else if (2 == count)
            {
                return String.Format("{0}0", input);
            }
            else if (3 == count)
            {
                return input;
            }
            else
            {
                // Extra decimals are cut, not rounded, for example "12.349" becomes "12.34".
                return input.Substring(0, index + 3);
            }
        }

        /**
         * 把string trim
         * 
         * @param input
         * @return 如果 input == null, 直接返回 "" ， 否则返回 input.trim()
         */
        public static String trim(String input)
        {
            return (null != input) ? input.Trim() : "";
        }

        /**
         * 判断String是否是空的
         * 
         * @param input
         * @return boolean
         */
        public static bool isBlank(this String input)
        {
            // trim never returns null, so only the length test decides the result.
            input = trim(input);
            return (null == input) || (input.Length == 0);
        }

        /**
         * 判断String是否不是空的
         * 
         * @param input
         * @return boolean
         */
        public static bool isNotBlank(String input)
        {
            String temp = trim(input);
            return (null != temp) && (temp.Length > 0);
        }

        /**
         * 生成随机字符串
         * 
         * @param count 字符数量
         * @param param 字符范围
         * @return 
         */
        public static String RandomString(int count, char[] param)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                int index = RandomNumber(0, param.Length);
                builder.Append(param[index]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns a value from minInclude up to maxExclude - 1, or minInclude when the two are
        /// equal. The range is computed as a long so that int.MinValue to int.MaxValue does not
        /// overflow.
        /// </summary>
        public static int RandomNumber(int minInclude, int maxExclude)
        {
            if (minInclude > maxExclude)
            {
                throw new ArgumentOutOfRangeException("minInclude");
            }
            long range = (long)maxExclude - minInclude;
            if (0 == range)
            {
                return minInclude;
            }
            byte[] buffer = new byte[4];
            RNG.GetBytes(buffer);
            // The modulo makes small results slightly more likely when 2^32 is not a multiple of
            // range. For example, a range of 10 gives 0 to 5 one extra chance each out of 2^32.
            return (int)(minInclude + BitConverter.ToUInt32(buffer, 0) % range);
        }

        /**
         * 获取路径
         * @return 
         */
        public static String getCurrentPath()
        {
            return System.AppDomain.CurrentDomain.BaseDirectory;
        }

        public static bool isNotEmpty(String[] args)
        {
            return null != args && args.Length != 0;
        }

        /**
         * 尽量使用最大的 count ， 保证切割出来的 String 大小不超过 1024 bytes
         * @param text
         * @param count
         * @return
         */
        public static IList<String> split(String text, int count)
        {
            int max = count * 10;                           // UTF-8 中的 英文／数字／符号大概 5 byte， 其它字符 10 byte

            IList<String> result = new List<String>();
            StringBuilder builder = new StringBuilder();
            int currentCount = 0;
            for (int i = 0; i < text.Length; i++)
            {
                
                char c = text[i];
                currentCount += (char.IsControl(c) || char.IsNumber(c) || char.IsLower(c) || char.IsPunctuation(c)
                    || char.IsUpper(c) || char.IsWhiteSpace(c) || char.IsSymbol(c)) ? 5 : 10;

                builder.Append(c);

                // A chunk can run up to 5 over max by one character, because the check comes after
                // appending.
                if (currentCount >= max)
                {
                    currentCount = 0;
                    result.Add(builder.ToString());
                    builder = new StringBuilder();
                }
            }
            if (builder.Length > 0)
            {
                result.Add(builder.ToString());
            }
            return result;
        }

        /// <summary>
        /// The same value is sent in both version headers. The body is always decoded as UTF-8,
        /// whatever charset the response declares. Non-success statuses throw from GetResponse.
        /// </summary>
        public static string httpGet(String url, String upgradeVersion)
        {
            var request = WebRequest.Create(url);
            request.Method = "GET";
            request.Headers.Add("Ralnolor-Upgrade-Version", upgradeVersion);
            request.Headers.Add("Ralnolor-Version", upgradeVersion);            
            using (var response = request.GetResponse())
            {
                byte[] bytes;
                using (var stream = response.GetResponseStream())
                using (var buffer = new MemoryStream())
                { 
                    stream.CopyTo(buffer);
                    bytes = buffer.ToArray();
                }
                return Encoding.UTF8.GetString(bytes);
            }            
        }

        public static byte[] httpGetByteArray(this string url, String upgradeVersion)
        {
            var request = WebRequest.Create(url);
            request.Method = "GET";
            request.Headers.Add("Ralnolor-Upgrade-Version", upgradeVersion);
            request.Headers.Add("Ralnolor-Version", upgradeVersion);
            using (var response = request.GetResponse())
            {
                byte[] bytes;
                using (var stream = response.GetResponseStream())
                using (var output = new MemoryStream())
                {
                    byte[] chunk = new byte[1024];
                    int readLength = 0;
                    // A Read that returns 0 marks the end of the stream. Partial reads are written
                    // as they arrive.
                    while ((readLength = stream.Read(chunk, 0, chunk.Length)) != 0)
                    {
                        output.Write(chunk, 0, readLength);
                    }
                    bytes = output.ToArray();
                }
                return bytes;
            }
        }
    
        /// <summary>
        /// Creates a request with the given method and the same two version headers as httpGet.
        /// </summary>
        public static HttpWebRequest CreateHttpClient(String url, String upgradeVersion, String method)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Headers.Add("Ralnolor-Upgrade-Version", upgradeVersion);
            request.Headers.Add("Ralnolor-Version", upgradeVersion);
            return request;
        }

        /// <summary>
        /// 按 dpi 换算: value * newDpi / srcDpi, for example 100 at 96 to 300 DPI gives 312.5.
        /// </summary>
        public static float P2p(this float value, float srcDpi, float newDpi)
        {
            return value * newDpi / srcDpi;
        }

        /// <summary>
        /// Hands each item of list to action together with one dictionary, which it fills, and
        /// returns that dictionary. A null list gives an empty dictionary.
        /// </summary>
        public static IDictionary<K, V> Map<T, K, V>(IEnumerable<T> list, Action<T, IDictionary<K, V>> action)
        {
            IDictionary<K, V> dict = new Dictionary<K, V>();
            if (null != list)
            {
                foreach (T item in list)
                {
                    action(item, dict);
                }
            }
            return dict;
        }

        /// <summary>
        /// The bytes of a data url's base64 payload, the part after the first comma, for example
        /// "data:image/png;base64,iVBO...".
        /// </summary>
        public static byte[] Str2byte(this String dataUrl)
        {
            return Convert.FromBase64String(dataUrl.Substring(dataUrl.IndexOf(',') + 1));
        }

        /// <summary>
        /// 日志用的简短前缀: at most the first 64 characters, followed by "..." when cut.
        /// </summary>
        public static String Prefix(this String url)
        {
            String text = trim(url);
            return text.Length <= 64 ? text : text.Substring(0, 64) + "...";
        }

        /// <summary>
        /// Deletes a file, or a directory, with its contents only when recursive. A path that does
        /// not exist is left alone.
        /// </summary>
        public static void DeleteFileOrDirectory(String path, bool recursive)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                Directory.Delete(path, recursive);
            }
        }

        public static String md5(byte[] data)
        {
            MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
            byte[] bytes = provider.ComputeHash(data);
            return HEX(bytes);
        }

        /// <summary>
        /// Two uppercase hex digits per byte, high nibble first. For example, 0x3A gives "3A".
        /// </summary>
        public static String HEX(byte[] data)
        {
            char[] chars = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
            StringBuilder builder = new StringBuilder();
            foreach (byte value in data)
            {
                int high = (value >> 4) & 0x0F;
                int low = value & 0x0F;
                builder.Append(chars[high]);
                builder.Append(chars[low]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// 获取文件的版本
        /// </summary>
        /// <param name="assemblyName">程序集(exe 或 dll)路径名</param>
        public static String GetAssemblyVersion(String assemblyName)
        {
            // The binary is read as ASCII text so that the regex can search it for a marker. Bytes
            // outside ASCII become '?', which cannot match the pattern.
            String content = File.ReadAllText(assemblyName, Encoding.ASCII);

            // Matches a stamp such as "$1.2.3$", with exactly one digit per part. "$1.10.0$" is
            // not matched. Returns "" when there is no stamp.
            Regex stampPattern = new Regex(@"\$(\d\.\d\.\d)\$");
            Match stampMatch = stampPattern.Match(content);
            if (!stampMatch.Success)
            {
                return "";
            }
            return stampMatch.Groups[1].Value;
        }
    }
}
