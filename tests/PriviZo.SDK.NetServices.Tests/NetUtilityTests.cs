/*
 * Unit tests for NetUtility's query parsing, URL-string decoding, hashing, encryption, zip and
 * SMS-report helpers, each checking a result by round trip or by a known value. The decoding tests
 * build their input with ToWebUrlString, and the zip tests work in new folders under the temp
 * path. The SMS test points the process-wide default web proxy at its own listener and waits for
 * retries, which is why parallel runs are turned off for the whole assembly.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using PriviZo.SDK.NetServices;
using Xunit;

// Tests that point the default web proxy somewhere must not run beside each other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NetUtilityTests
{
    /// <summary>
    /// The sample text is written as gb2312 bytes and the decoded strings must equal it, so the
    /// decoders are checked for reading that code page.
    /// </summary>
    private static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");

    // The inverse of the steps that FromWebUrlString undoes.
    private static string ToWebUrlString(byte[] payload)
    {
        string base64 = Convert.ToBase64String(payload);
        // Base64 text is always a multiple of four long, so head is exactly half: for 8 characters
        // head is 4, and "ABCDEFGH" becomes "EFGHABCD".
        int head = base64.Length - base64.Length / 2;
        // After the halves are swapped, '+', '/' and '=' become '!', '@' and '$'; FromWebUrlString
        // is expected to undo both steps.
        return (base64.Substring(head) + base64.Substring(0, head)).Replace("+", "!").Replace("/", "@").Replace("=", "$");
    }

    private static string NewFolder()
    {
        // A GUID name gives each call its own new, empty folder.
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    }

    [Fact]
    public void GetQueryValue_SkipsLeadingQuestionMark_AndGivesEmptyForAbsentKey()
    {
        // A key is found whether or not the text starts with '?', and a key that is absent gives
        // "" rather than null.
        Assert.Equal("2", NetUtility.GetQueryValue("?a=1&b=2", "b"));
        Assert.Equal("1", NetUtility.GetQueryValue("a=1&b=2", "a"));
        Assert.Equal("", NetUtility.GetQueryValue("?a=1&b=2", "c"));
    }

    [Fact]
    public void FromWebUrlString_DecodesGzipAndZipPayloads()
    {
        string text = "你好, PriviZo ?&=+/";
        MemoryStream gzip = new MemoryStream();
        using (GZipStream stream = new GZipStream(gzip, CompressionMode.Compress))
        {
            stream.Write(Gb2312.GetBytes(text), 0, Gb2312.GetByteCount(text));
        }
        Assert.Equal(text, NetUtility.FromWebUrlString(ToWebUrlString(gzip.ToArray())));

        MemoryStream zip = new MemoryStream();
        // The zip archive holds a single entry; FromWebUrlString2 is the decoder expected to read
        // zip rather than gzip.
        using (ZipOutputStream stream = new ZipOutputStream(zip))
        {
            stream.PutNextEntry(new ZipEntry("text"));
            stream.Write(Gb2312.GetBytes(text), 0, Gb2312.GetByteCount(text));
        }
        Assert.Equal(text, NetUtility.FromWebUrlString2(ToWebUrlString(zip.ToArray())));

        // Text that is not base64 gives "" from both decoders instead of an exception.
        Assert.Equal("", NetUtility.FromWebUrlString("not base64 %"));
        Assert.Equal("", NetUtility.FromWebUrlString2("not base64 %"));
    }

    [Fact]
    public void MD5_GivesLowercaseHex()
    {
        // The result is the 32-character lowercase hex of the digest, and MD5Encrypt must give the
        // same string as MD5.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", NetUtility.MD5("abc"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", NetUtility.MD5Encrypt("abc"));
    }

    [Fact]
    public void Decrypt_GivesEncryptedTextBack_OnlyWithTheSameKey()
    {
        string secret = NetUtility.Encrypt("BaseUrl=http://a.test&Domain=a.test", "key one");
        Assert.Equal("BaseUrl=http://a.test&Domain=a.test", NetUtility.Decrypt(secret, "key one"));
        // A different key gives an empty string, not an exception or scrambled text.
        Assert.Equal("", NetUtility.Decrypt(secret, "key two"));
    }

    [Fact]
    public void UnZip_RestoresZippedFolder_AndSkipsEntriesOutsideTarget()
    {
        string source = NewFolder(), target = NewFolder(), archive = Path.Combine(NewFolder(), "a.zip");
        // An empty subfolder checks that folders with no files survive the zip round trip.
        Directory.CreateDirectory(Path.Combine(source, "sub", "empty"));
        File.WriteAllText(Path.Combine(source, "top.txt"), "top");
        File.WriteAllText(Path.Combine(source, "sub", "inner.txt"), "inner");

        Assert.True(NetUtility.Zip(archive, source));
        Assert.True(NetUtility.UnZip(archive, target));
        Assert.Equal("top", File.ReadAllText(Path.Combine(target, "top.txt")));
        Assert.Equal("inner", File.ReadAllText(Path.Combine(target, "sub", "inner.txt")));
        Assert.True(Directory.Exists(Path.Combine(target, "sub", "empty")));

        // File.Create truncates the archive, so it now holds only one entry whose name climbs out
        // of the folder it is extracted to.
        using (ZipOutputStream stream = new ZipOutputStream(File.Create(archive)))
        {
            stream.PutNextEntry(new ZipEntry("../x.txt"));
            stream.WriteByte(1);
        }
        // Extracting into target/inner would put ../x.txt at target/x.txt; UnZip still reports
        // true, but that file must not appear.
        Assert.True(NetUtility.UnZip(archive, Path.Combine(target, "inner")));
        Assert.False(File.Exists(Path.Combine(target, "x.txt")));
    }

    [Fact]
    public void StarSendSMM_RetriesOnZero_ThreeRequestsAtMost()
    {
        // The test's own listener stands in as the default proxy and answers every report with "0".
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int requests = 0;
        string lastRequest = null;
        Thread serving = new Thread(() =>
        {
            // The loop ends when listener.Stop in the finally block makes AcceptTcpClient throw a
            // SocketException.
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream);
                        // A request sent through a proxy carries the full URL in its first line,
                        // so lastRequest holds the query string; the loop after it reads up to the
                        // blank line that ends the headers.
                        lastRequest = reader.ReadLine();
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        Interlocked.Increment(ref requests);
                        // Every reply's body is "0", the answer that makes StarSendSMM try again.
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 1\r\nConnection: close\r\n\r\n0");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (SocketException) { }
        });
        // A background thread doesn't keep the test process alive while it is still blocked in
        // AcceptTcpClient.
        serving.IsBackground = true;
        serving.Start();
        // The default proxy is shared by the whole process, so the previous one is saved here and
        // restored in finally.
        IWebProxy previous = WebRequest.DefaultWebProxy;
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        try
        {
            // StarSendSMM is expected to return before its retries are done, which is why the test
            // waits after it.
            NetUtility.StarSendSMM("order-1", "sum-1");
            // Retries come 10 s apart: a fourth request would come at about 30 s.
            Thread.Sleep(35000);
            // Exactly three requests, the first and two retries, show that sending stops even
            // though every answer is still "0".
            Assert.Equal(3, requests);
            Assert.Contains("action=SmsSendSuccess&PrimaryOrderNumber=order-1&checksum=sum-1", lastRequest);
        }
        finally
        {
            WebRequest.DefaultWebProxy = previous;
            listener.Stop();
        }
    }
}
