/*
 * Binary-serializes an object into a GZip byte array and reverses that, sharing one static
 * BinaryFormatter. CompressObject and UnCompressObject are inverses, and UnCompressObject uses
 * UnCompress to inflate the data into memory before deserializing.
 */
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace Hex.Common
{
    /// <summary>
    /// GZip压缩帮助类
    /// </summary>
    public static class GZipHelper
    {
        /// <summary>
        /// 以二进制方式序列化对象
        /// </summary>
        static BinaryFormatter _binarySerialize = new BinaryFormatter();

        /// <summary>
        /// 将对象序列化后压缩
        /// </summary>
        /// <param name="o">要压缩的对象</param>
        /// <returns>压缩后的字节数组</returns>
        public static byte[] CompressObject(object o)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Disposing the GZipStream writes the GZip trailer, so ToArray is called only
                // after this block; leaveOpen keeps the MemoryStream usable.
                using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress, true))
                {
                    _binarySerialize.Serialize(zip, o);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 解压缩流
        /// </summary>
        /// <param name="stream">压缩的流</param>
        /// <returns>解压后的内存流</returns>
        public static MemoryStream UnCompress(Stream stream)
        {
            // The caller owns the returned stream and must dispose it; the input stream stays open
            // because of leaveOpen.
            MemoryStream result = new MemoryStream();
            using (GZipStream zip = new GZipStream(stream, CompressionMode.Decompress, true))
            {
                zip.CopyTo(result);
            }
            // Rewinds so that the reader starts at the first decompressed byte and not at the end.
            result.Position = 0;
            return result;
        }

        /// <summary>
        /// 解压缩并反序列化对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="data">压缩的字节数组</param>
        /// <returns></returns>
        public static T UnCompressObject<T>(byte[] data)
        {
            using (MemoryStream stream = UnCompress(new MemoryStream(data)))
            {
                // The cast throws InvalidCastException if the stored object is not a T.
                return (T)_binarySerialize.Deserialize(stream);
            }
        }
    }
}
