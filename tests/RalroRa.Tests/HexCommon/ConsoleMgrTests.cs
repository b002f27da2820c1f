using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Hex.Common;
using Xunit;

namespace RalroRa.Tests.HexCommon
{
    public class ConsoleMgrTests
    {
        [Fact]
        public void RunCommandLineHandsOnEachLineAndEndsWithItsInput()
        {
            TextReader input = Console.In;
            List<string> lines = new List<string>();
            EventHandler<CommandLineEventArgs> handler = (s, e) => lines.Add(e.CommandLine);
            ConsoleMgr.Instance.HandleCommandLine += handler;
            // The blank line is not handed on. The end of the reader's input ends RunCommandLine,
            // so the task finishes.
            Console.SetIn(new StringReader("status\n\nreload\n"));
            try
            {
                Task run = Task.Run(() => ConsoleMgr.Instance.RunCommandLine());

                Assert.True(run.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(new[] { "status", "reload" }, lines);
            }
            finally
            {
                // Console.In is process-wide, so it is restored for the other tests.
                Console.SetIn(input);
                ConsoleMgr.Instance.HandleCommandLine -= handler;
            }
        }
    }
}
