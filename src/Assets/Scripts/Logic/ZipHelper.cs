/*
 * Converts strings to and from Base64 text of GZip data. Text is UTF-8 encoded, compressed by
 * Compress and Base64-encoded, and GZipDecompressString reverses each step through Decompress.
 */
using UnityEngine;
using System.IO;
using System.Text;

using Unity.IO.Compression;

public class ZipHelper
{
    public static string GZipCompressString(string rawString)
    {
        // isZip is shared static state; when it is false, both string methods return their input
        // unchanged, so both ends of a round trip must see the same value.
        if (!isZip)
        {
            return rawString;
        }
        // With isZip true, null or empty input gives an empty string.
        if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
        {
            return "";
        }
        else
        {
            byte[] rawData = System.Text.Encoding.UTF8.GetBytes(rawString);
            return System.Convert.ToBase64String(Compress(rawData));
        }
    }
    /// <summary>
    /// 编码--数据类型放大
    /// </summary>
    /// <param name="rawData"></param>
    /// <returns></returns>
    public static byte[] Compress(byte[] rawData)
    {
        MemoryStream ms = new MemoryStream();
        // leaveOpen is true so ms stays readable after Close, which flushes the last compressed
        // bytes; ToArray must come after Close.
        GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
        compressedzipStream.Write(rawData, 0, rawData.Length);
        compressedzipStream.Close();
        return ms.ToArray();
    }
    /// <summary>
    /// 解码+数据类型缩小
    /// </summary>
    /// <param name="zippedString"></param>
    /// <returns></returns>
    public static string GZipDecompressString(string zippedString)
    {

        if (!isZip)
        {
            return zippedString;
        }
        if (string.IsNullOrEmpty(zippedString) || zippedString.Length == 0)
        {
            return "";
        }
        else
        {
            // Text that is not valid Base64 makes this throw FormatException.
            byte[] zippedData = System.Convert.FromBase64String(zippedString);
            return System.Text.Encoding.UTF8.GetString(Decompress(zippedData));
        }
    }
    /// <summary>
    /// 解码
    /// </summary>
    /// <param name="zippedData"></param>
    /// <returns></returns>
    public static byte[] Decompress(byte[] zippedData)
    {
        MemoryStream ms = new MemoryStream(zippedData);
        GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Decompress);
        MemoryStream outBuffer = new MemoryStream();

        // Reads 1024-byte blocks until Read returns 0 at the end of the stream.
        byte[] block = new byte[1024];
        while (true)
        {
            int bytesRead = compressedzipStream.Read(block, 0, block.Length);
            if (bytesRead <= 0)
                break;
            else
                outBuffer.Write(block, 0, bytesRead);
        }
        compressedzipStream.Close();
        return outBuffer.ToArray();
    }

    public static bool isZip = true;
}
