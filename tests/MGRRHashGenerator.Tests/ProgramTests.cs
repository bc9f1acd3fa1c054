/*
 * Runs the MGRRHashGenerator program's entry point with given command-line arguments and checks
 * every console line it prints against fixed expected output.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace MGRRHashGenerator.Tests
{
    // One class: each test swaps Console.Out, so they must not run in parallel.
    public class ProgramTests
    {
        private static string[] Run(params string[] args)
        {
            var original = Console.Out;
            var output = new StringWriter();
            // Console.Out is process-wide, so the original writer is restored in the finally block
            // even if the entry point throws.
            Console.SetOut(output);
            try
            {
                Assembly.Load("MGRRHashGenerator").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(original);
            }
            // Output ends with a newline, so Split leaves a trailing empty element; [..^1] drops
            // it, and empty output yields an empty array.
            return output.ToString().Split(Environment.NewLine)[..^1];
        }

        [Fact]
        public void FileNames_PrintTheHashTableOfTheNamesBeforeDataNames()
        {
            // Four names before "data_names" give four hashes and four indices; "extra.bin" adds
            // nothing to the printed table.
            var lines = Run("file_names", "core_hash.dat", "EM0000.WMB", "em0000.wtb", "em0000.mot", "data_names", "extra.bin");

            Assert.Equal(new[]
            {
                "29",
                "BUCKET_OFFSET_BEGIN", "0", "-1", "2", "3",
                "HASHES_BEGIN", "320945139", "136418027", "1148373638", "1952858692",
                "INDICES_BEGIN", "1", "2", "3", "0",
                "END", "36",
            }, lines);
        }

        [Fact]
        public void NoArguments_PrintsTheNoticeOnly()
        {
            Assert.Equal(new[] { "No arguments, exiting in 3 seconds" }, Run());
        }
    }
}
