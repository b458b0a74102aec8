/*
 * Generates the RTE and component skeletons once from a two-component configuration, then checks
 * the output piece by piece. The checks cover the cyclic schedule table, task-to-runnable lists,
 * port buffers split by trust, the copy routine chosen per port, event triggers, stack sizes,
 * matching IDs, the scatter file and the skeleton sources. The fixture owns the runner and its
 * exit code, and each test reads the generated files back through it.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MelteVia.Tests
{
    public class RteGenerationFixture : IDisposable
    {
        /// <summary>
        /// Alpha is trusted and Beta untrusted, so their runnables land in T_ and U_ tasks named
        /// after Priority. The ports cover each copy case: OwnTask is read only in its own task,
        /// OtherTask also in Beta's task, and FromIsr passes between two ISRs. TwoTriggers triggers
        /// two event runnables, while OneTrigger triggers one.
        /// </summary>
        public const string Config = @"<MelteViaXml>
  <SoftwareComponents>
    <SoftwareComponent Name=""Alpha"" Trusted=""true"">
      <Files><File Name=""Alpha1.c"" /><File Name=""Alpha2.c"" /></Files>
      <InitRunnable Name=""Alpha_Init"" />
      <CyclicRunnable Name=""Alpha_10ms"" Priority=""HH"" MinStackSize=""256"" CycleTime=""10"" Offset=""0"">
        <SenderPort Name=""Prim"" Type=""uint16_t"" PrimitiveType=""true"" />
        <SenderPort Name=""OwnTask"" Type=""Own_t"" PrimitiveType=""false"" />
        <SenderPort Name=""OtherTask"" Type=""Other_t"" PrimitiveType=""false"" />
      </CyclicRunnable>
      <EventRunnable Name=""Alpha_Event"" Priority=""HH"" MinStackSize=""768"" TriggerPort=""TwoTriggers"">
        <ReceiverPort Name=""OwnTask"" />
        <ReceiverPort Name=""OtherTask"" />
        <ReceiverPort Name=""TwoTriggers"" />
      </EventRunnable>
      <ISRCat2Runnable IrqPriority=""9"">
        <SenderPort Name=""FromIsr"" Type=""Isr_t"" PrimitiveType=""false"" />
      </ISRCat2Runnable>
      <ISRCat2Runnable IrqPriority=""4"">
        <ReceiverPort Name=""FromIsr"" />
      </ISRCat2Runnable>
    </SoftwareComponent>
    <SoftwareComponent Name=""Beta"" Trusted=""false"">
      <CyclicRunnable Name=""Beta_20ms"" Priority=""LH"" MinStackSize=""128"" CycleTime=""20"" Offset=""10"">
        <ReceiverPort Name=""OtherTask"" />
        <ReceiverPort Name=""Prim"" />
        <SenderPort Name=""TwoTriggers"" Type=""uint8_t"" PrimitiveType=""true"" />
        <SenderPort Name=""OneTrigger"" Type=""uint8_t"" PrimitiveType=""true"" />
      </CyclicRunnable>
      <EventRunnable Name=""Beta_Event"" Priority=""LH"" MinStackSize=""64"" TriggerPort=""TwoTriggers"" />
      <EventRunnable Name=""Beta_One"" Priority=""LL"" TriggerPort=""OneTrigger"" />
    </SoftwareComponent>
  </SoftwareComponents>
</MelteViaXml>";

        public MelteViaRunner Runner { get; } = new MelteViaRunner();
        public int ExitCode { get; }

        /// <summary>
        /// xUnit builds one fixture per test class, so the tool runs a single time and every test
        /// below inspects the same output.
        /// </summary>
        public RteGenerationFixture()
        {
            string input = Runner.WriteInput(Config);
            ExitCode = Runner.Run($"--inputfile={input}", "--rtefolder=Rte", "--swcfolder=Swc");
        }

        public void Dispose()
        {
            Runner.Dispose();
        }
    }

    public class RteGenerationTests : IClassFixture<RteGenerationFixture>
    {
        private readonly RteGenerationFixture generation;
        /// <summary>
        /// The file is read again on each access, so every test sees it as written on disk.
        /// </summary>
        private string RteCfgC => generation.Runner.Read("Rte/Rte_Cfg.c");

        public RteGenerationTests(RteGenerationFixture generation)
        {
            this.generation = generation;
        }

        /// <summary>
        /// Returns the text from the given signature up to, but not including, the first line that
        /// starts with a closing brace, which ends a generated function body. When the signature is
        /// missing, the assert message names it.
        /// </summary>
        private string Function(string signature)
        {
            string text = RteCfgC;
            int start = text.IndexOf(signature);
            Assert.True(start >= 0, signature);
            return text.Substring(start, text.IndexOf("\n}", start) - start);
        }

        [Fact]
        public void GenerationSucceeds()
        {
            Assert.Equal(0, generation.ExitCode);
            Assert.Contains("MelteVia finished successfully", generation.Runner.Output);
        }

        [Fact]
        public void CyclicTableFollowsLeastCommonMultipleAndOffsets()
        {
            // Each row is a numbered comment followed by its entry, and group 3 holds the trailing
            // comma. With cycle times 10 and 20 the table has 20 slots: Alpha_10ms (offset 0)
            // fires in slots 0 and 10, Beta_20ms (offset 10) in slot 10, and empty slots hold
            // CYCLIC(0u). The last slot has no comma.
            var rows = Regex.Matches(RteCfgC, @"/\*\s+(\d+) \*/\s+(.*?)(, )?\n").Cast<Match>().ToList();

            Assert.Equal(20, rows.Count);
            Assert.Equal("CYCLIC(RTECYC_Alpha_10ms)", rows[0].Groups[2].Value);
            Assert.Equal("CYCLIC(0u)", rows[5].Groups[2].Value);
            Assert.Equal("CYCLIC(RTECYC_Alpha_10ms) | CYCLIC(RTECYC_Beta_20ms)", rows[10].Groups[2].Value);
            Assert.Equal("", rows[19].Groups[3].Value);
        }

        [Fact]
        public void TasksListTheirRunnables()
        {
            string text = RteCfgC;
            Assert.Contains("{ eRteThread_T_HH, eRteThreadFlag_T_HH_Alpha_10ms }, ", text);
            Assert.Contains("{ eRteThread_U_LH, eRteThreadFlag_U_LH_Beta_20ms }", text);
            Assert.Contains("RTE_Runnable_T_HH_func[eRteThreadFlag_T_HH_Count] =\n{\n  Alpha_10ms, \n  Alpha_Event\n};", text);
            Assert.Contains("RTE_Runnable_U_LH_func[eRteThreadFlag_U_LH_Count] =\n{\n  Beta_20ms, \n  Beta_Event\n};", text);
            Assert.Contains("RTE_Runnable_U_LL_func[eRteThreadFlag_U_LL_Count] =\n{\n  Beta_One\n};", text);
            Assert.DoesNotContain("RTE_Runnable_T_HL_func", text);
        }

        [Fact]
        public void PortBuffersAreSplitByTrust()
        {
            string text = RteCfgC;
            // The capture stops at the first closing brace, so it holds the member lines of one
            // struct, whose names are then compared in declaration order.
            string trusted = Regex.Match(text, @"static struct\n\{\n([^}]*)\}RtePortSR_T;").Groups[1].Value;
            string untrusted = Regex.Match(text, @"static struct\n\{\n([^}]*)\}RtePortSR_U;").Groups[1].Value;

            // Every port sent by trusted Alpha sits in RtePortSR_T and every port sent by Beta in
            // RtePortSR_U, whoever reads them.
            Assert.Equal(new[] { "Prim", "OwnTask", "OtherTask", "FromIsr" }, Regex.Matches(trusted, @"(\w+);").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal(new[] { "TwoTriggers", "OneTrigger" }, Regex.Matches(untrusted, @"(\w+);").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void ComplexPortsCopyAccordingToTheirReaders()
        {
            // FromIsr is written in the IRQ 9 ISR and read in the IRQ 4 ISR, so it uses the ISR
            // copy with 4u. OtherTask, also read by Beta's task, uses the thread copy, and
            // OwnTask, read only within the T_HH task that writes it, uses the plain copy.
            Assert.Contains("Rte_PortSR_CopyISR(&RtePortSR_T.FromIsr, ppara1, sizeof(Isr_t), 4u);", Function("Std_ReturnType Rte_Write_FromIsr("));
            Assert.Contains("Rte_PortSR_CopyISR(ppara1, &RtePortSR_T.FromIsr, sizeof(Isr_t), 4u);", Function("Std_ReturnType Rte_Read_FromIsr("));
            Assert.Contains("Rte_PortSR_CopyThread(&RtePortSR_T.OtherTask, ppara1, sizeof(Other_t));", Function("Std_ReturnType Rte_Write_OtherTask("));
            Assert.Contains("Rte_PortSR_CopyThread(ppara1, &RtePortSR_T.OtherTask, sizeof(Other_t));", Function("Std_ReturnType Rte_Read_OtherTask("));
            Assert.Contains("Rte_PortSR_Copy(&RtePortSR_T.OwnTask, ppara1, sizeof(Own_t));", Function("Std_ReturnType Rte_Write_OwnTask("));
            Assert.Contains("Rte_PortSR_Copy(ppara1, &RtePortSR_T.OwnTask, sizeof(Own_t));", Function("Std_ReturnType Rte_Read_OwnTask("));
        }

        [Fact]
        public void PrimitivePortsAreWrittenAndReadDirectly()
        {
            // Primitive ports are assigned by value, and each also gets a DRead getter declared in
            // the header.
            Assert.Contains("RtePortSR_T.Prim = para1;", Function("Std_ReturnType Rte_Write_Prim(uint16_t para1)"));
            Assert.Contains("*ppara1 = RtePortSR_T.Prim;", Function("Std_ReturnType Rte_Read_Prim(uint16_t* ppara1)"));
            Assert.Contains("return RtePortSR_T.Prim;", Function("uint16_t Rte_DRead_Prim(void)"));
            Assert.Contains("uint16_t Rte_DRead_Prim(void);", generation.Runner.Read("Rte/Rte_Cfg.h"));
        }

        [Fact]
        public void PortTriggeringTwoRunnablesIsWrappedInTriggerEntryAndExit()
        {
            // TwoTriggers wakes Alpha_Event in T_HH and Beta_Event in U_LH, so its triggers are
            // bracketed by the entry and exit macros. OneTrigger wakes only Beta_One and gets no
            // bracket.
            Assert.Contains(
                "  RUNNABLE_TRIGGER_ENTRY\n  Rte_PortSR_Trigger(eRteThread_T_HH, eRteThreadFlag_T_HH_Alpha_Event);\n  Rte_PortSR_Trigger(eRteThread_U_LH, eRteThreadFlag_U_LH_Beta_Event);\n  RUNNABLE_TRIGGER_EXIT",
                Function("Std_ReturnType Rte_Write_TwoTriggers("));

            string oneTrigger = Function("Std_ReturnType Rte_Write_OneTrigger(");
            Assert.Contains("Rte_PortSR_Trigger(eRteThread_U_LL, eRteThreadFlag_U_LL_Beta_One);", oneTrigger);
            Assert.DoesNotContain("RUNNABLE_TRIGGER_ENTRY", oneTrigger);
        }

        [Fact]
        public void ThreadStackSizesAreTheLargestOfEachTask()
        {
            string text = generation.Runner.Read("Rte/Rte_Cfg.h");
            // Each define is the largest MinStackSize among a task's runnables. That gives 768
            // (0x300) from Alpha_Event over 256, 128 (0x80) from Beta_20ms over 64, and 0 for
            // U_LL, whose only runnable sets no size.
            Assert.Contains("#define RTE_THREAD_T_HH   0x300", text);
            Assert.Contains("#define RTE_THREAD_U_LH   0x80", text);
            Assert.Contains("#define RTE_THREAD_U_LL   0x0", text);
        }

        [Fact]
        public void GenerationIdsMatch()
        {
            // The C file's ID must reappear unchanged in both headers.
            string id = Regex.Match(RteCfgC, @"#define RTE_CFG_C_ID (\d+)").Groups[1].Value;
            Assert.NotEqual("", id);
            Assert.Contains($"#define RTE_CFG_H_ID {id}", generation.Runner.Read("Rte/Rte_Cfg.h"));
            Assert.Contains($"#define RTE_SCT_H_ID {id}", generation.Runner.Read("Rte/Rte_Sct.h"));
        }

        [Fact]
        public void ScatterFileListsObjectFilesByTrust()
        {
            string text = generation.Runner.Read("Rte/Rte_Sct.h");
            // Alpha lists its files and gets one object per source file. Beta lists none and is
            // represented by an object named after the component.
            Assert.Contains("#ifdef SWC_T\n// Alpha\nAlpha1.o SWC_ATTR\nAlpha2.o SWC_ATTR\n#endif", text);
            Assert.Contains("#ifdef SWC_U\n// Beta\nBeta.o SWC_ATTR\n#endif", text);
        }

        [Fact]
        public void ComponentSkeletonsHoldTheirRunnables()
        {
            var runner = generation.Runner;
            // Prototypes appear in the order the configuration declares the runnables, starting
            // with the init runnable.
            Assert.Contains("void Alpha_Init(void);\nvoid Alpha_10ms(void);\nvoid Alpha_Event(void);", runner.Read("Swc/Alpha.h"));
            string alpha = runner.Read("Swc/Alpha.c");
            Assert.Contains("#include \"Alpha.h\"", alpha);
            Assert.Contains("void Alpha_Init(void)\n{", alpha);
            Assert.Contains("void Alpha_Event(void)\n{", alpha);
            Assert.Contains("void Beta_20ms(void);\nvoid Beta_Event(void);\nvoid Beta_One(void);", runner.Read("Swc/Beta.h"));
            Assert.Contains("void Beta_One(void)\n{", runner.Read("Swc/Beta.c"));
        }
    }
}
