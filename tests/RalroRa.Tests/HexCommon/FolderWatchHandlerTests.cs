using System;
using System.IO;
using System.Threading;
using Hex.Common;
using Xunit;

namespace RalroRa.Tests.HexCommon
{
    public class FolderWatchHandlerTests
    {
        [Theory]
        [InlineData("*.txt", "a.txt", true)]
        [InlineData("[^log\\d+\\.txt$]", "LOG12.txt", true)]
        [InlineData("*.txt", "a.dat", false)]
        [InlineData("[^log\\d+\\.txt$]", "catalog1.txt", false)]
        public void CallsBackOnlyForFilesMatchingTheFilter(string filter, string fileName, bool expected)
        {
            using (TempDir dir = new TempDir())
            using (ManualResetEventSlim watched = new ManualResetEventSlim())
            using (ManualResetEventSlim control = new ManualResetEventSlim())
            {
                string calledWith = null;
                using (FolderWatchHandler handler = FolderWatchHandler.StartWatching(dir.Path, filter, s => { calledWith = (string)s; watched.Set(); }))
                using (FolderWatchHandler all = FolderWatchHandler.StartWatching(dir.Path, "*.*", s => control.Set()))
                {
                    File.WriteAllText(dir.File(fileName), "x");

                    // the control watcher sees every file, so once it has called back the one under test has had its chance
                    Assert.True(control.Wait(TimeSpan.FromSeconds(20)));
                    // The control watcher has already fired, so when no call is expected a short
                    // wait is enough.
                    Assert.Equal(expected, watched.Wait(TimeSpan.FromSeconds(expected ? 20 : 2)));
                    // The callback gets the watched folder's path, not the file name.
                    if (expected) Assert.Equal(dir.Path, calledWith);
                }
            }
        }
    }
}
