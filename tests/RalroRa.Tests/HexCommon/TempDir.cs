/*
 * Gives each test its own uniquely named folder under the temp path and deletes it with its
 * contents on Dispose, ignoring IOException so that clean-up cannot fail a test.
 */
using System;
using System.IO;

namespace RalroRa.Tests.HexCommon
{
    /// <summary>A fresh folder under the temp path, deleted on Dispose.</summary>
    sealed class TempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hexcommon-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
