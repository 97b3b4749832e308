/*
 * Provides static helpers for an embedded configuration string, text decoding, hashing, DES
 * encryption, zip archives and an order notification sent over HTTP. The configuration is a
 * DES-encrypted query string held in m_link. LinkInfos decrypts it lazily through Decrypt, and
 * GetQueryValue then reads single keys from it. MD5 produces a hex digest, and Encrypt and Decrypt
 * both take their DES key from that digest, so the two stay compatible only while MD5 is
 * unchanged. StarSendSMM starts a worker thread that calls the notification URL through
 * RequestToWeb and may chain up to two further attempts.
 */
using System;
using System.IO.Compression;
using System.Text;
using PriviZo.SDK.Utility;
using System.IO;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using System.Net;

namespace PriviZo.SDK.NetServices
{
    public class NetUtility
    {

        /// <summary>
        /// Looks up one key in the decrypted configuration string. The first call triggers the
        /// decryption in LinkInfos, and later calls reuse the stored plaintext.
        /// </summary>
        public static string GetQueryValue(string key)
        {
            return GetQueryValue(LinkInfos, key);
        }

        public static string LinkInfos
        {
            get
            {
                // Decryption happens once: m_link is overwritten with its plaintext and the flag
                // is set, so later reads return the stored text. If Decrypt fails it returns an
                // empty string, which is kept, so every later lookup searches that empty text.
                if (!isDecode)
                {
                    m_link = NetUtility.Decrypt(m_link, "!#^*%)$!##(");
                    isDecode = true;
                }
                return m_link;
            }
        }

        /// <summary>
        /// Records whether m_link already holds plaintext. m_link holds Base64 DES ciphertext until
        /// the first LinkInfos read and the decrypted query string after it.
        /// </summary>
        static bool isDecode = false;
        private static string m_link = "Cf16vibeoq+gd9NzXB2gxaq3uU24zm1AMH4cObk+xNjReQar422Je9ObHMCZ7brwuuGEnejmLDBrEJw24pjyfA72GIhUAn5A2Sw9Oa9IyA9MkAOxqOi6Z6WNcTMwtW9k/dFOrnilyjyDKiaa3KBxYnhOGdAra3mLNCTJRL9Rh0g=";
        public static string BDUrl
        {
            get
            {
                return "http://box.zhangmen.baidu.com/m?gate=1&ct=134217728&tn=baidumt,";
            }
        }
        /// <summary>
        /// 获取查询字符串里的参数
        /// </summary>
        /// <param name="queryString"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetQueryValue(string queryString, string key)
        {
            // Only leading question marks are removed, so "?a=1&b=2" and "a=1&b=2" give the same
            // lookup. Splitting on '&' and matching the key are left to Common.GetValue.
            queryString = queryString.TrimStart(new char[] { '?' });
            return Common.GetValue(queryString, key, '&');
        }

        /// <summary>
        /// 从URLString转换为string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string FromWebUrlString(string input)
        {
            // Reverses a URL-friendly encoding in four steps: the character swaps restore '+', '/'
            // and '=', the halves are swapped back, the Base64 is decoded, and the bytes are
            // gunzipped and read as GB2312 text. Any exception, including a null input, bad Base64
            // or non-gzip data, leaves res empty, so an empty result can also mean failure.
            string res = "";
            try
            {
                //先解码加
                input = input.Replace("!", "+")
                    .Replace("@", "/")
                    .Replace("$", "=");

                //交换前后两半
                if (input.Length >= 2)
                {

                    // For "abcde", Length/2 is 2, so "cde" + "ab" gives "cdeab". With an odd
                    // length the tail moved to the front is one character longer than the head.
                    input = input.Substring(input.Length / 2) +
                        input.Substring(0, input.Length / 2);
                }

                //base64解码
                byte[] data = System.Convert.FromBase64String(input);

                //统一的字符串处理
                MemoryStream destream = new MemoryStream(data);
                // The GZipStream is disposed through the StreamReader's using block, and disposing
                // it also closes the MemoryStream beneath it.
                GZipStream zipdestream = new GZipStream(destream, CompressionMode.Decompress);

                using (StreamReader sr = new StreamReader(zipdestream, Encoding.GetEncoding("gb2312")))
                {
                    res = sr.ReadToEnd();
                }
            }
            catch
            { }
            return res;
        }

        /// <summary>
        /// 从URLString转换为string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string FromWebUrlString2(string input)
        {
            // Runs the same character, swap and Base64 steps as FromWebUrlString. The payload here
            // is a zip archive, not gzip, so it is unpacked by DecompressBytes before the GB2312
            // decoding. Any exception returns an empty string.
            try
            {
                //先解码加
                input = input.Replace("!", "+")
                    .Replace("@", "/")
                    .Replace("$", "=");

                //交换前后两半
                if (input.Length >= 2)
                {

                    // Same half swap as in FromWebUrlString: the second half, which is the longer
                    // one for odd lengths, moves to the front.
                    input = input.Substring(input.Length / 2) +
                        input.Substring(0, input.Length / 2);
                }

                //base64解码
                byte[] data = System.Convert.FromBase64String(input);
                return Encoding.GetEncoding("gb2312").GetString(NetUtility.DecompressBytes(data));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Inflates only the first entry of an in-memory zip archive and ignores any later entries.
        /// An archive with no entries gives an empty array. The data is copied through a 4096-byte
        /// buffer until Read returns 0.
        /// </summary>
        private static byte[] DecompressBytes(byte[] input)
        {
            using (MemoryStream stream = new MemoryStream(input))
            {
                using (ZipInputStream zipStream = new ZipInputStream(stream))
                {
                    using (MemoryStream output = new MemoryStream())
                    {
                        ZipEntry nextEntry = zipStream.GetNextEntry();
                        if (nextEntry != null)
                        {
                            byte[] buffer = new byte[0x1000];
                            while (true)
                            {
                                int count = zipStream.Read(buffer, 0, buffer.Length);
                                if (count <= 0)
                                {
                                    break;
                                }
                                output.Write(buffer, 0, count);
                            }
                        }
                        using (BinaryReader reader = new BinaryReader(output))
                        {
                            byte[] result = new byte[output.Length];
                            // Writing left the position at the end of output, so without this seek
                            // the reader would get no bytes and result would stay zero-filled.
                            output.Seek(0L, SeekOrigin.Begin);
                            reader.Read(result, 0, (int)output.Length);
                            return result;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 用C#实现java版的md5
        /// java类似数字签名算法
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string strpwd)
        {
            // Encoding.Default depends on the runtime and system settings, while MD5 below always
            // uses GB2312. ASCII input gives the same 32-character lowercase digest in both, but
            // non-ASCII input can hash differently.
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] buffer = System.Text.Encoding.Default.GetBytes(strpwd);
            byte[] d = md5.ComputeHash(buffer);
            string reString = null;
            for (int i = 0; i < d.Length; i++)
            {
                // "x" gives one digit for values below 16; for example, 0x0A becomes "a" and is
                // padded to "0a", so each of the 16 hash bytes adds exactly two characters.
                // reString starts as null, but string concatenation treats null as empty.
                string b = d[i].ToString("x");
                if (b.Length == 1)
                {
                    b = "0" + b;
                }
                reString += b;
            }
            return reString;
        }

        /// <summary>
        /// Returns the MD5 of the GB2312 bytes as 32 lowercase hex characters, with PadLeft keeping
        /// each byte at two digits. Encrypt and Decrypt derive their DES key from this output.
        /// </summary>
        public static string MD5(string AppKey)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] buffer = Encoding.GetEncoding("gb2312").GetBytes(AppKey);
            byte[] temp = md5.ComputeHash(buffer);
            StringBuilder sb = new StringBuilder(32);
            int i;
            for (i = 0; i < temp.Length; i++)
            {
                sb.Append(temp[i].ToString("x").PadLeft(2, '0'));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 加密
        /// </summary>
        public static string Encrypt(string content, string key)
        {
            // Encrypts with DES and returns Base64. The IV is fixed, so the same content and key
            // always produce the same ciphertext. An empty content still yields one padded block,
            // so an empty return always means an exception.
            byte[] KEY_64 = new byte[] { };
            byte[] IV_64 = { 0x90, 0xab, 0xcd, 0xef, 0x12, 0x34, 0x56, 0x78 };
            try
            {
                // Characters 8 to 15 of the 32-character hex digest become the 8-byte DES key,
                // because each hex digit is one byte in UTF-8. DESCryptoServiceProvider uses CBC
                // mode with PKCS7 padding by default.
                KEY_64 = System.Text.Encoding.UTF8.GetBytes(MD5(key).Substring(8, 8));

                DESCryptoServiceProvider desc = new DESCryptoServiceProvider();

                byte[] encryptData = Encoding.UTF8.GetBytes(content);

                MemoryStream mStream = new MemoryStream();

                CryptoStream cStream = new CryptoStream(mStream, desc.CreateEncryptor(KEY_64, IV_64), CryptoStreamMode.Write);
                cStream.Write(encryptData, 0, encryptData.Length);
                // FlushFinalBlock writes the padded final block. Without it, ToArray would be
                // missing the last bytes of the ciphertext.
                cStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        public static string Decrypt(string content, string key)
        {
            byte[] KEY_64 = new byte[] { };
            byte[] IV_64 = { 0x90, 0xab, 0xcd, 0xef, 0x12, 0x34, 0x56, 0x78 };
            // content.Length is read before the try block, so a null content throws
            // NullReferenceException to the caller instead of returning an empty string. The array
            // is replaced by the Base64 decode below in any case.
            byte[] encryptData = new byte[content.Length];
            try
            {
                // Uses the same key derivation as Encrypt, so text encrypted with a given key
                // string decrypts only with that same string.
                KEY_64 = System.Text.Encoding.UTF8.GetBytes(MD5(key).Substring(8, 8));

                DESCryptoServiceProvider desc = new DESCryptoServiceProvider();

                encryptData = Convert.FromBase64String(content);

                MemoryStream mStream = new MemoryStream();

                CryptoStream cStream = new CryptoStream(mStream, desc.CreateDecryptor(KEY_64, IV_64), CryptoStreamMode.Write);
                cStream.Write(encryptData, 0, encryptData.Length);
                // With a wrong key or corrupted data, the padding check in FlushFinalBlock
                // typically throws, and the method then returns an empty string.
                cStream.FlushFinalBlock();

                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                return "";
            }
        }

        #region 压缩文件夹

        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static bool Zip(string filename, string directory)
        {
            // Archives the directory into filename; recurse set to true includes subfolders, and
            // CreateEmptyDirectories adds entries for empty folders. Any exception returns false.
            try
            {
                FastZip fz = new FastZip();
                fz.CreateEmptyDirectories = true;
                fz.CreateZip(filename, directory, true, "");

                fz = null;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="disPath"></param>
        /// <returns></returns>
        public static bool UnZip(string sourceFile, string disPath)
        {
            // Extracts entries one at a time into disPath, creating it first. Entries whose
            // resolved path falls outside disPath are skipped. Any exception returns false and
            // leaves the files already written on disk.
            try
            {
                //创建目录
                Directory.CreateDirectory(disPath);

                //读取文件
                using (ZipInputStream stream = new ZipInputStream(File.OpenRead(sourceFile)))
                {
                    ZipEntry entry;

                    //遍历条目
                    while ((entry = stream.GetNextEntry()) != null)
                    {
                        // GetEntryPath returns null for names that resolve outside disPath, such
                        // as ones climbing with "..", so those entries are skipped rather than
                        // written.
                        string targetPath = GetEntryPath(disPath, entry.Name);
                        if (targetPath == null)
                        {
                            continue;
                        }

                        //如果是文件夹
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(targetPath);
                        }
                        else
                        {
                            //取得文件名
                            string name = Path.GetFileName(entry.Name);
                            //取得路径名
                            string path = entry.Name.Substring(0, entry.Name.Length - name.Length);
                            // name is the text after the last separator and path is the prefix
                            // before it; for example, "docs/a.txt" gives "a.txt" and "docs/". A
                            // parent folder is created only for entries with a prefix, because
                            // top-level files go into disPath, which already exists.
                            string targetDir = Path.GetDirectoryName(targetPath);
                            //如果该路径不存在则创建
                            if (path != "" && !string.IsNullOrEmpty(targetDir) && !Directory.Exists(targetDir))
                            {
                                Directory.CreateDirectory(targetDir);
                            }

                            //复制文件
                            if (name != string.Empty)
                            {
                                //写入文件
                                using (FileStream streamWriter = File.Create(targetPath))
                                {
                                    // Copies the current entry in 2048-byte chunks.
                                    // ZipInputStream.Read returns 0 at the end of the entry, not
                                    // the end of the archive, so the loop stops at the entry
                                    // boundary.
                                    int size = 2048;
                                    byte[] data = new byte[size];
                                    while (true)
                                    {
                                        size = stream.Read(data, 0, data.Length);
                                        if (size > 0)
                                        {
                                            streamWriter.Write(data, 0, size);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves an entry name against baseDir and returns null when the result lies outside it.
        /// The trailing separator added to root stops a sibling such as "out2" from matching a base
        /// "out". For example, base "C:\out" with entry "..\x.txt" resolves to "C:\x.txt", which
        /// fails the check. Paths that resolve to the root itself pass through the second
        /// comparison. Comparisons ignore case.
        /// </summary>
        private static string GetEntryPath(string baseDir, string entryName)
        {
            string root = Path.GetFullPath(baseDir);
            string separator = Path.DirectorySeparatorChar.ToString();
            if (!root.EndsWith(separator))
            {
                root += separator;
            }
            string fullPath = Path.GetFullPath(Path.Combine(root, entryName));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(fullPath + separator, root, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return fullPath;
        }

        #endregion

        /// <summary>
        /// Thread body for one notification attempt. data must be a string array of order number,
        /// checksum and attempt count, and a count that cannot be parsed counts as 0. Any
        /// exception, including a wrong argument type, ends the chain silently.
        /// </summary>
        private static void SendSMSSuccessWeb(object data)
        {
            try
            {
                string[] strArrData = (string[])data;
                string strPrimaryOrderNumber = strArrData[0];
                string strChecksum = strArrData[1];
                string strCount = strArrData[2];

                int count = 0;
                int.TryParse(strCount, out count);
                string strUrlFormart = "http://orders.service.example/Services/Controller.ashx?action=SmsSendSuccess&PrimaryOrderNumber={0}&checksum={1}";

                string strUrl = string.Format(strUrlFormart, strPrimaryOrderNumber, strChecksum);
                string strResult = string.Empty;
                bool isSuccess = RequestToWeb(strUrl, ref strResult);
                count++;
                // A retry happens only when the request succeeded and the body is exactly "0".
                // Starting from "0": the first attempt makes count 1 and retries, the second makes
                // it 2 and retries, the third makes it 3 and stops, so at most three requests are
                // sent, ten seconds apart.
                if (isSuccess && strResult == "0" && count < 3)
                {
                    Thread.Sleep(10000);
                    NetUtility.StarSendSMM(strPrimaryOrderNumber, strChecksum, count.ToString());
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Sends a GET request with a 30-second timeout and reads the body as UTF-8. It returns
        /// true only when the body was read completely.
        /// </summary>
        private static bool RequestToWeb(string strPostUrl, ref string returnstring)
        {
            bool isSuccess = false;
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(strPostUrl);
                request.Method = "GET";
                request.Timeout = 30000;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 2.0.50727; InfoPath.2; .NET CLR 1.1.4322; .NET CLR 3.0.04506.648; .NET CLR 3.5.21022; .NET CLR 3.0.4506.2152; .NET CLR 3.5.30729)";

                // GetResponse throws WebException on timeouts and on error status codes. Those
                // reach the catch, which returns false and leaves returnstring unchanged.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    returnstring = streamReader.ReadToEnd();
                }
                isSuccess = true;
            }
            catch (System.Exception)
            {
            }
            return isSuccess;
        }

        /// <summary>
        /// Public entry point: starts the first attempt with count "0" when both values are
        /// non-empty, and otherwise does nothing. It returns at once without waiting for the
        /// request.
        /// </summary>
        public static void StarSendSMM(string PrimaryOrderNumber, string Checksum)
        {
            if (!string.IsNullOrEmpty(PrimaryOrderNumber) && !string.IsNullOrEmpty(Checksum))
            {
                StarSendSMM(PrimaryOrderNumber, Checksum, "0");
            }

        }

        private static void StarSendSMM(string PrimaryOrderNumber, string Checksum, string SendNum)
        {

            if (!string.IsNullOrEmpty(PrimaryOrderNumber) && !string.IsNullOrEmpty(Checksum))
            {
                string[] Parameter = new string[] { PrimaryOrderNumber, Checksum, SendNum };
                // Each attempt, including each retry, runs on a new thread. Threads created this
                // way are foreground by default, so a pending ten-second wait can delay process
                // exit.
                Thread thr = new Thread(new ParameterizedThreadStart(SendSMSSuccessWeb));
                thr.Start(Parameter);
            }
        }
    }
}
