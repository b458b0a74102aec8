using System;
using System.Linq;
using Xunit;

namespace MelteVia.Tests
{
    public class CommandLineTests
    {
        /// <summary>
        /// Smallest valid input: one trusted component with one cyclic runnable and no ports.
        /// </summary>
        private const string Config = @"<MelteViaXml>
  <SoftwareComponents>
    <SoftwareComponent Name=""Alpha"" Trusted=""true"">
      <CyclicRunnable Name=""Alpha_10ms"" Priority=""HH"" CycleTime=""10"" />
    </SoftwareComponent>
  </SoftwareComponents>
</MelteViaXml>";

        [Fact]
        public void OutputsNewerThanTheInputAreSkippedUnlessForced()
        {
            using (var runner = new MelteViaRunner())
            {
                string input = runner.WriteInput(Config);
                // Backdating the input makes the files generated next newer than it, which is what
                // makes the second run skip them.
                System.IO.File.SetLastWriteTime(input, DateTime.Now.AddHours(-1));
                Assert.Equal(0, runner.Run($"--inputfile={input}", "--rtefolder=Rte", "--swcfolder=Swc"));
                // A marker line that shows whether a later run rewrote this file.
                System.IO.File.AppendAllText(runner.InFolder("Rte/Rte_Cfg.c"), "// edited");

                Assert.Equal(0, runner.Run($"--inputfile={input}", "--rtefolder=Rte", "--swcfolder=Swc"));
                foreach (string file in new[] { "Rte/Rte_Cfg.c", "Rte/Rte_Cfg.h", "Rte/Rte_Sct.h", "Swc/Alpha.h", "Swc/Alpha.c" })
                {
                    Assert.Contains($"Generation of {runner.InFolder(file)} was skipped, because it is newer than the input file {input}", runner.Output);
                }
                Assert.EndsWith("// edited", runner.Read("Rte/Rte_Cfg.c"));

                // With --force the newer outputs are regenerated anyway, so the marker disappears.
                Assert.Equal(0, runner.Run($"--inputfile={input}", "--rtefolder=Rte", "--swcfolder=Swc", "--force"));
                Assert.Contains("Forcing generation of files (--force)", runner.Output);
                Assert.Contains($"{runner.InFolder("Rte/Rte_Cfg.c")} was generated successfully", runner.Output);
                Assert.Contains($"{runner.InFolder("Swc/Alpha.c")} was generated successfully", runner.Output);
                Assert.DoesNotContain("// edited", runner.Read("Rte/Rte_Cfg.c"));
            }
        }

        [Fact]
        public void DrawingInTheCurrentFolderGoesUpToVisio()
        {
            using (var runner = new MelteViaRunner())
            {
                // The .vsdx drawing cannot be written where the tests run; the test expects the
                // error text and not a crash.
                runner.Run($"--inputfile={runner.WriteInput(Config)}", "--rtefolder=Rte", "--layeredArchitecture=Arch.vsdx");
                Assert.Contains($"Error writing {runner.InFolder("Arch.vsdx")}: Operation is not supported on this platform.", runner.Output);
            }
        }

        [Fact]
        public void MissingOptionPrintsTheUsage()
        {
            using (var runner = new MelteViaRunner())
            {
                // --rtefolder is required, so giving only the input prints the usage.
                runner.Run("--inputfile=Config.xml");
                Assert.Contains("Command line option missing. Syntax: MelteVia.exe --inputfile=<MyConfig>.xml --rtefolder=<folder path>", runner.Output);

                // --force does not stand in for the missing option. No "Input file:" line means
                // the input is never read.
                runner.Run("--inputfile=Config.xml", "--force");
                Assert.Contains("Command line option missing.", runner.Output);
                Assert.DoesNotContain("Input file:", runner.Output);
            }
        }

        [Fact]
        public void UnreadableInputGivesTheXmlInputFileError()
        {
            using (var runner = new MelteViaRunner())
            {
                // Even when the input cannot be read, the error goes into the RTE files as a C
                // #error line, so a build that uses them stops.
                Assert.Equal(1, runner.Run("--inputfile=Missing.xml", "--rtefolder=Rte"));
                Assert.Contains("XML input file error: Could not find file", runner.Output);
                Assert.StartsWith("#error \"XML input file error: Could not find file", runner.Read("Rte/Rte_Cfg.c"));

                // The elements are never closed, which makes the document malformed rather than
                // missing.
                string input = runner.WriteInput("<MelteViaXml><SoftwareComponents>");
                Assert.Equal(2, runner.Run($"--inputfile={input}", "--rtefolder=Rte"));
                Assert.Contains("XML input file error: There is an error in XML document", runner.Output);
                Assert.StartsWith("#error \"XML input file error: There is an error in XML document", runner.Read("Rte/Rte_Cfg.h"));
                Assert.DoesNotContain("finished successfully", runner.Output);
            }
        }

        [Fact]
        public void CheckerErrorsAreListedAndWrittenIntoTheRteFiles()
        {
            // 32 runnables land in the trusted LL task, one over the limit of 31.
            string manyRunnables = string.Concat(Enumerable.Range(1, 32).Select(i => $"<CyclicRunnable Name=\"Many{i}\" Priority=\"LL\" CycleTime=\"10\" />"));
            // Also holds an empty name, "Twice" used by both a cyclic and an event runnable, an
            // offset equal to its cycle time, and a receiver with no sender.
            string config = $@"<MelteViaXml>
  <SoftwareComponents>
    <SoftwareComponent Name=""Alpha"" Trusted=""true"">
      <CyclicRunnable Name="""" Priority=""HH"" CycleTime=""10"" />
      <CyclicRunnable Name=""Twice"" Priority=""HH"" CycleTime=""10"" Offset=""10"">
        <ReceiverPort Name=""NoSender"" />
      </CyclicRunnable>
    </SoftwareComponent>
    <SoftwareComponent Name=""Beta"" Trusted=""true"">
      <EventRunnable Name=""Twice"" Priority=""HL"" />
      {manyRunnables}
    </SoftwareComponent>
  </SoftwareComponents>
</MelteViaXml>";
            string[] errors =
            {
                "XML Input file: One runnable has no name",
                "XML Input file: Two runnable with same name (Twice) found",
                "XML input file error: Receiver Port NoSender has no sender",
                "There are more than 31 runnables with priority LL and trusted",
                "The offset (10) in the cyclic runnable \"Twice\" is larger than the cycle time (10).",
            };

            using (var runner = new MelteViaRunner())
            {
                string input = runner.WriteInput(config);

                Assert.Equal(7, runner.Run($"--inputfile={input}", "--rtefolder=Rte"));

                // Each message must appear in the console and in both generated RTE files.
                foreach (string error in errors)
                {
                    Assert.Contains(error, runner.Output);
                    Assert.Contains(error, runner.Read("Rte/Rte_Cfg.c"));
                    Assert.Contains(error, runner.Read("Rte/Rte_Cfg.h"));
                }
                // When checks fail, Rte_Sct.h is not written at all.
                Assert.False(System.IO.File.Exists(runner.InFolder("Rte/Rte_Sct.h")));
            }
        }
    }
}
