/*
 * Converts objects to and from BinaryFormatter bytes through files, streams and byte arrays,
 * handing the optional GZip step to GZipHelper. Every method shares the one static formatter. It
 * also offers a background routine that forces a garbage collection and can ask Windows to trim
 * the process working set. On a missing file the deserializers return null, and they do the same
 * on a read error unless told to throw.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;


namespace Hex.Common
{
    /// <summary>
    /// 序列化帮助类
    /// </summary>
    public class SerializeHelper
    {
        /// <summary>
        /// 以二进制方式序列化对象
        /// </summary>
        static BinaryFormatter _binarySerialize = new BinaryFormatter();
        /// <summary>
        /// 释放内存
        /// </summary>
        /// <param name="process"></param>
        /// <param name="minSize"></param>
        /// <param name="maxSize"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        static extern bool SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        /// <summary>
        /// 将对象序列化到文件中
        /// </summary>
        /// <param name="file">文件名</param>
        /// <param name="o">对象</param>
        /// <param name="compress">是否需要压缩</param>
        public static void SerializeObject(string file, object o,bool compress)
        {
            // The compressed branch writes GZipHelper.CompressObject output whole; the plain
            // branch streams raw formatter output, which DeserializeObject reads with unCompress
            // false.
            if (compress)
            {
                byte[] bytes = GZipHelper.CompressObject(o);
                File.WriteAllBytes(file, bytes);
            }
            else
            {
                // File.Create truncates an existing file, so a previous payload is replaced, not
                // appended to.
                using (FileStream stream = File.Create(file))
                {
                    _binarySerialize.Serialize(stream, o);
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// 将对象序列化为字节数组
        /// </summary>
        /// <param name="o">序列化为字节数组的对象</param>
        /// <returns>对象序列化后的字节数组</returns>
        public static byte[] SerializeObject(object o)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                _binarySerialize.Serialize(stream, o);
                // ToArray copies only the written bytes, not the stream's spare buffer capacity.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 将对象序列化到流中，对于使用经过GZip压缩的流，先解压缩在传入该方法
        /// </summary>
        /// <param name="stream">流</param>
        /// <param name="o">要序列化的对象</param>
        public static void SerializeObject(Stream stream, object o)
        {
            // Writes at the stream's current position and leaves the stream open for the caller.
            _binarySerialize.Serialize(stream, o);
        }

        /// <summary>
        /// 将序列化的流反序列化为对象
        /// </summary>
        /// <param name="bytes">包含序列化对象的字节数组</param>
        /// <param name="throwEx">是否抛出异常</param>
        /// <returns></returns>
        public static object DeserializeObject(byte[] bytes, bool throwEx)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                // Byte arrays are never decompressed here; compressed data goes through the Stream
                // overload with unCompress true.
                return DeserializeObject(stream,false,throwEx);
            }
        }

        /// <summary>
        /// 将序列化的流反序列化为对象
        /// </summary>
        /// <param name="stream">包含序列化对象的流</param>
        /// <param name="unCompress">是否需要解压缩</param>
        /// <param name="throwEx">是否抛出异常</param>
        /// <returns></returns>
        public static object DeserializeObject(Stream stream,bool unCompress,bool throwEx)
        {
            object o = null;
            try
            {
                if (unCompress)
                {
                    using (MemoryStream uncompressStream = GZipHelper.UnCompress(stream))
                    {
                        // Rewound so deserialization starts at the first decompressed byte
                        // wherever UnCompress left the position.
                        uncompressStream.Position = 0;
                        o = _binarySerialize.Deserialize(uncompressStream);
                    }
                }
                else
                {
                    o = _binarySerialize.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from GZipHelper.UnCompress, gives null; with throwEx
                // set the exception is rethrown instead.
                o = null;
                if (throwEx) throw ex;
            }
            return o;
        }

        /// <summary>
        /// 将序列化到文件的对象反序列化为原有对象
        /// </summary>
        /// <param name="file">包含序列化对象的文件</param>
        /// <param name="unCompress">是否需要解压缩</param>
        /// <returns></returns>
        public static object DeserializeObject(string file,bool unCompress)
        {
            // A missing file yields null, and so does an unreadable one since throwEx is false, so
            // callers cannot tell the two apart.
            if (!File.Exists(file)) return null;
            using (FileStream stream = File.OpenRead(file))
            {
                return DeserializeObject(stream, unCompress, false);
            }
        }

        /// <summary>
        /// 释放进程占用的物理内存
        /// </summary>
        /// <param name="setWorkingSetSize">是否彻底把系统分配给应用程序的物理内存完全释放</param>
        public static void FlushMemory(bool setWorkingSetSize)
        {
            // Runs on a thread-pool thread so the caller does not wait for the collection and
            // finalizers.
            System.Threading.ThreadPool.QueueUserWorkItem(ThreadFlushMemory, setWorkingSetSize);
        }

        /// <summary>
        /// 释放内存线程
        /// </summary>
        /// <param name="state"></param>
        private static void ThreadFlushMemory(object state)
        {
            GC.Collect();
            // Blocks until queued finalizers have run, so their cleanup is finished before any
            // trimming.
            GC.WaitForPendingFinalizers();

            // SetProcessWorkingSetSize is a kernel32 call, so trimming is tried only on the
            // Windows NT platform.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                if (state is bool && (bool)state)
                {
                    // Passing -1 for both sizes asks Windows to remove as many pages as it can
                    // from the working set; a false or non-bool state skips this.
                    SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
                }
            }
        }
    }
}
