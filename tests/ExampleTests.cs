/*
 * Runs the tool end to end on the MelteViaConfig.xml example placed beside the test binaries. It
 * checks for exit code 0, the success message and sample lines in each of the three generated RTE
 * files.
 */
using System;
using System.IO;
using Xunit;

namespace MelteVia.Tests
{
    public class ExampleTests
    {
        [Fact]
        public void ExampleConfigGeneratesTheRteFiles()
        {
            using (var runner = new MelteViaRunner())
            {
                string input = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelteViaConfig.xml");

                // The relative "--rtefolder=Rte" lands inside the runner's temporary folder
                // because the process starts there, and that is where Read looks afterwards.
                Assert.Equal(0, runner.Run($"--inputfile={input}", "--rtefolder=Rte"));

                Assert.Contains("MelteVia finished successfully", runner.Output);
                string rteCfgC = runner.Read("Rte/Rte_Cfg.c");
                Assert.Contains("{ Lamp_Init, eRteSafety_Trusted }", rteCfgC);
                Assert.Contains("{ eRteThread_U_LH, eRteThreadFlag_U_LH_Dimmer_Cyclic20ms }", rteCfgC);
                Assert.Contains("Std_ReturnType Rte_Write_ButtonEvent(const ButtonEvent_t* ppara1)", rteCfgC);
                string rteCfgH = runner.Read("Rte/Rte_Cfg.h");
                Assert.Contains("extern void Lamp_OnButton(void);", rteCfgH);
                Assert.Contains("uint8_t Rte_DRead_LampState(void);", rteCfgH);
                Assert.Contains("#include \"LampTypes.h\"", rteCfgH);
                string rteSctH = runner.Read("Rte/Rte_Sct.h");
                Assert.Contains("LampHw.o SWC_ATTR", rteSctH);
                Assert.Contains("Dimmer.o SWC_ATTR", rteSctH);
            }
        }
    }
}
