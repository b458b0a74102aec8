/*
 * Generates the RTE configuration C source from the parsed model. WriteFile streams, in order, the
 * fixed includes, a generation-ID guard, the init and cyclic runnable tables, a cyclic schedule
 * table, per-task runnable function arrays, the two port storage structs and a read/write function
 * pair per sender port. Many emitted names (RTECYC_*, eRteThreadFlag_*, eRtePortSR_*,
 * RTE_CFG_H_ID) are defined by the header RteCfgDotH writes, so both must come from the same model
 * lists, in the same order and in the same run. The private Write* helpers only append to the
 * writer they are handed, while WriteFile owns opening, error reporting and closing.
 */
using MelteVia.Src.Data;
using MelteVia.Src.Exceptions;
using MelteVia.Src.Helpers;
using System;
using System.Collections.Generic;
using System.IO;

namespace MelteVia.Src.Io.SourceCodeFiles
{
    public class RteCfgDotC : OutputFileBase
    {
        /// <summary>
        /// Passes the output path and the input file's timestamp to the base class; nothing is
        /// generated until WriteFile is called.
        /// </summary>
        public RteCfgDotC(string filePath, DateTime lastWriteTimeInputfile) : base(filePath, lastWriteTimeInputfile)
        {
        }

        /// <summary>
        /// Writes prepared text verbatim instead of generating it, after creating the target
        /// directory, and overwrites any existing file; unlike WriteFile, it does not catch
        /// exceptions, so they reach the caller.
        /// </summary>
        public void WriteRteGenDotC(string fileText)
        {
            var directory = Path.GetDirectoryName(this.FilePath);
            Directory.CreateDirectory(directory);

            // Write the string to a file.
            using (StreamWriter file = new StreamWriter(this.FilePath))
            {
                file.Write(fileText);
            }
        }

        /// <summary>
        /// Returns true only when every section was written without an exception; on any failure
        /// the error is recorded and false is returned, and whatever was written before the failure
        /// stays in the file.
        /// </summary>
        public override bool WriteFile(MelteViaXml xml)
        {
            bool ret = false;
            StreamWriter streamWriter = null;

            try
            {
                // Creates the output directory if needed; the StreamWriter constructor then
                // creates or truncates the file.
                Directory.CreateDirectory(Path.GetDirectoryName(this.FilePath));
                streamWriter = new StreamWriter(this.FilePath);

                CommonFileStuff.WriteLegalInformation(streamWriter);
                CommonFileStuff.WriteFileHeader(streamWriter, Path.GetFileName(this.FilePath), "Configuration of the RTE.");

                List<string> includeFiles = new List<string>()
                { "stdint.h"
                , "Os_Types.h"
                , "Rte.h"
                , "RteCommonTypes.h"
                , "Rte_Cfg.h"
                , "Rte_Sct.h"
                , "UtilUtility.h"
                };

                CommonFileStuff.WriteIncludes(streamWriter, includeFiles);

                // The ID is the single value held by RandomNumberProvider.Instance, the same one
                // the header generators write as RTE_CFG_H_ID and RTE_SCT_H_ID, so the two #if
                // checks below pass only when all three files come from the same run; a header
                // left over from an earlier run stops compilation with #error.
                streamWriter.WriteLine(string.Format("#define RTE_CFG_C_ID {0}", RandomNumberProvider.Instance.GetRandomNumber()));
                streamWriter.WriteLine("");

                streamWriter.WriteLine("#if RTE_CFG_C_ID != RTE_CFG_H_ID");
                streamWriter.WriteLine("#error \"Generation-ID mismatch between Rte_Cfg.c and Rte_Cfg.h\"");
                streamWriter.WriteLine("#endif");

                streamWriter.WriteLine("#if RTE_CFG_C_ID != RTE_SCT_H_ID");
                streamWriter.WriteLine("#error \"Generation-ID mismatch between Rte_Cfg.c and Rte_Sct.h\"");
                streamWriter.WriteLine("#endif");
                streamWriter.WriteLine("");

                CommonFileStuff.WriteFlowerBox(streamWriter, "constants");
                // One initializer per init runnable, in model order, naming the function and
                // choosing eRteSafety_Trusted or eRteSafety_Untrusted from IsTrusted; the
                // initializer sets the element count, which UTIL_COUNTOF exposes below.
                streamWriter.WriteLine("const RteRunnableInit_t RTE_RunnableInit[] = ");
                streamWriter.WriteLine("{");
                for (int runnableIndex = 0; runnableIndex < xml.InitRunnables.Count; runnableIndex++)
                {
                    InitRunnable runnable = xml.InitRunnables[runnableIndex];
                    string line = string.Format("  {{ {0}, eRteSafety_{1} }}", runnable.Name, xml.InitRunnables[runnableIndex].IsTrusted ? "Trusted" : "Untrusted");
                    // Every entry but the last gets a trailing comma; an empty list yields an
                    // empty initializer.
                    if (runnableIndex < xml.InitRunnables.Count - 1)
                    {
                        line += ", ";
                    }
                    streamWriter.WriteLine(line);
                }
                streamWriter.WriteLine("};");
                streamWriter.WriteLine("");

                streamWriter.WriteLine("const uint8_t RTE_RunnableInitCount = UTIL_COUNTOF(RTE_RunnableInit);");
                streamWriter.WriteLine("");

                // The array length RTECYC_RunnableCount is the cyclic runnable count Rte_Cfg.h
                // emits, and row i here corresponds to RTECYC_<Name> = i there, so both files must
                // iterate CyclicRunnables in the same order.
                streamWriter.WriteLine("const RteThreadCyclic_t RTE_ThreadCyclic[RTECYC_RunnableCount] =");
                streamWriter.WriteLine("{");
                for (int runnableIndex = 0; runnableIndex < xml.CyclicRunnables.Count; runnableIndex++)
                {
                    CyclicRunnable runnable = xml.CyclicRunnables[runnableIndex];
                    // Each entry pairs the thread enum for the runnable's trust flag and priority
                    // with the runnable's flag inside that thread; for example, a runnable Foo
                    // with Trusted set and priority 3 gives { eRteThread_T_3,
                    // eRteThreadFlag_T_3_Foo }.
                    string line = string.Format("  {{ eRteThread_{0}_{1}, eRteThreadFlag_{0}_{1}_{2} }}", xml.CyclicRunnables[runnableIndex].Trusted ? "T" : "U", runnable.Priority, runnable.Name);
                    if (runnableIndex < xml.CyclicRunnables.Count - 1)
                    {
                        line += ", ";
                    }
                    streamWriter.WriteLine(line);
                }
                streamWriter.WriteLine("};");
                streamWriter.WriteLine("");

                // The schedule table has as many rows as the value returned here for the cyclic
                // runnables, and each row i lists the runnables due at that tick.
                var tableSize = LeastCommonMultiple.CalculateLcm(xml.CyclicRunnables);

                streamWriter.WriteLine(string.Format("const CYCLIC_TABLE_TYPE  RTE_CyclicTable[] ="));
                streamWriter.WriteLine("{");
                for (uint i = 0; i < tableSize; i++)
                {
                    string runnables = "";
                    foreach (var runnable in xml.CyclicRunnables)
                    {
                        // Row 0 takes only runnables with a zero Offset; all later rows use i %
                        // CycleTime == Offset. Example with four rows, runnable A (cycle 2, offset
                        // 0) and B (cycle 4, offset 1): row 0 gets A, row 1 gets B since 1 % 4 ==
                        // 1, row 2 gets A since 2 % 2 == 0, and row 3 gets nothing.
                        if (i == 0)
                        {
                            if (runnable.Offset == 0)
                            {
                                runnables += string.Format(" CYCLIC(RTECYC_{0}) |", runnable.Name);
                            }
                        }
                        else if (i % runnable.CycleTime == runnable.Offset)
                        {
                            {
                                runnables += string.Format(" CYCLIC(RTECYC_{0}) |", runnable.Name);
                            }
                        }
                    }
                    // A tick with no due runnable still needs an element, so it is filled with
                    // CYCLIC(0u), which keeps the row index equal to the tick.
                    if (runnables == "")
                    {
                        runnables = " CYCLIC(0u)";
                    }
                    string idx = string.Format("  /*  {0, 2} */", i);
                    string line = string.Format("{0} {1}", idx, runnables);
                    line = line.TrimEnd(new char[] { '|', ' ' });
                    if (i < (tableSize - 1))
                    {
                        line += ", ";
                    }
                    streamWriter.WriteLine(line);
                }
                streamWriter.WriteLine("};");
                streamWriter.WriteLine("");


                streamWriter.WriteLine("const uint8_t RTE_CyclicTableCount = countof(RTE_CyclicTable);");
                streamWriter.WriteLine("");

                foreach (var task in xml.Tasks)
                {
                    // Tasks without runnable names get no function array, while Rte_Cfg.h still
                    // defines their flag count as 0u.
                    if (task.RunnableNames.Count > 0)
                    {
                        // The array length is the eRteThreadFlag_<T|U>_<priority>_Count macro from
                        // Rte_Cfg.h, and the entries follow RunnableNames order, so the function
                        // at index n is the one whose flag macro in the header has value n.
                        streamWriter.WriteLine(string.Format("const pRunnable_t RTE_Runnable_{0}_{1}_func[eRteThreadFlag_{0}_{1}_Count] =", task.Trusted ? "T" : "U", task.Priority));
                        streamWriter.WriteLine("{");
                        for (int runnableIndex = 0; runnableIndex < task.RunnableNames.Count; runnableIndex++)
                        {
                            string line = string.Format("  {0}", task.RunnableNames[runnableIndex]);
                            if (runnableIndex < task.RunnableNames.Count - 1)
                            {
                                line += ", ";
                            }
                            streamWriter.WriteLine(line);
                        }
                        streamWriter.WriteLine("};");
                        streamWriter.WriteLine("");
                    }
                }

                streamWriter.WriteLine("");
                CommonFileStuff.WriteFlowerBox(streamWriter, "vars");
                // Port storage is split by each sender port's Trusted flag into two static structs
                // placed in separate .bss sections; the generated Rte_Write and Rte_Read bodies
                // address members as RtePortSR_T.<Name> or RtePortSR_U.<Name>, choosing by the
                // same flag.
                WriteRte_RtePortSR_T(xml.SenderPorts, streamWriter);
                WriteRte_RtePortSR_U(xml.SenderPorts, streamWriter);

                CommonFileStuff.WriteFlowerBox(streamWriter, "Rte_PortSR Functions");
                streamWriter.WriteLine("");
                foreach (var senderPort in xml.SenderPorts)
                {
                    WriteRte_ReadAndWrite(senderPort, streamWriter);
                }

                ret = true;
            }
            catch (Exception e)
            {
                // Any exception from directory creation, file opening or writing ends generation
                // here; only its message is recorded.
                ErrorHandler.AddError(Src.Exceptions.ErrorNumber.ERROR_WRITING_RTEGENDOT_C, e.Message);
            }
            finally
            {
                // The writer is still null when opening the file failed; otherwise it is closed on
                // both the success and the failure path, which flushes what was written.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Emits one member per sender port whose Trusted flag is set, in model order; the type is
        /// left-aligned and padded to 18 characters before the member name, and with no such port
        /// the struct has no members.
        /// </summary>
        private void WriteRte_RtePortSR_T(List<SenderPort> SenderPorts, StreamWriter streamWriter)
        {
            streamWriter.WriteLine("__attribute__((section(\".bss.RtePortSR_T\")))");
            streamWriter.WriteLine("static struct");
            streamWriter.WriteLine("{");
            foreach (var senderPort in SenderPorts)
            {
                if (senderPort.Trusted)
                {
                    streamWriter.WriteLine(string.Format("  {0, -18} {1};", senderPort.Type, senderPort.Name));
                }
            }
            streamWriter.WriteLine("}RtePortSR_T;");
            streamWriter.WriteLine("");
        }

        /// <summary>
        /// Counterpart of WriteRte_RtePortSR_T for ports whose Trusted flag is clear, placed in
        /// .bss.RtePortSR_U.
        /// </summary>
        private void WriteRte_RtePortSR_U(List<SenderPort> SenderPorts, StreamWriter streamWriter)
        {
            streamWriter.WriteLine("__attribute__((section(\".bss.RtePortSR_U\")))");
            streamWriter.WriteLine("static struct");
            streamWriter.WriteLine("{");
            foreach (var senderPort in SenderPorts)
            {
                if (!senderPort.Trusted)
                {
                    streamWriter.WriteLine(string.Format("  {0, -18} {1};", senderPort.Type, senderPort.Name));
                }
            }
            streamWriter.WriteLine("}RtePortSR_U;");
            streamWriter.WriteLine("");
        }

        /// <summary>
        /// Emits a separator comment, then a writer followed by a reader; PrimitiveType selects
        /// pass-by-value functions plus a direct Rte_DRead accessor, otherwise pointer-based copy
        /// functions.
        /// </summary>
        private void WriteRte_ReadAndWrite(SenderPort senderPort, StreamWriter streamWriter)
        {
            streamWriter.WriteLine(string.Format("// *** {0} ***", senderPort.Name));
            if (senderPort.PrimitiveType)
            {
                WriteRte_WritePrimitiveType(senderPort, streamWriter);
                WriteRte_ReadPrimitiveType(senderPort, streamWriter);
            }
            else
            {
                WriteRte_WriteComplexType(senderPort, streamWriter);
                WriteRte_ReadComplexType(senderPort, streamWriter);
            }
        }

        /// <summary>
        /// The generated writer stores the value in the port member, sets the port's init flag,
        /// fires any triggered event runnables and always returns RTE_E_OK.
        /// </summary>
        private void WriteRte_WritePrimitiveType(SenderPort senderPort, StreamWriter streamWriter)
        {
            streamWriter.WriteLine(string.Format("Std_ReturnType Rte_Write_{0}({1} para1)", senderPort.Name, senderPort.Type));
            streamWriter.WriteLine("{");
            streamWriter.WriteLine(string.Format("  RtePortSR_{0}.{1} = para1;", senderPort.Trusted ? "T" : "U", senderPort.Name));
            streamWriter.WriteLine("");
            streamWriter.WriteLine(string.Format("  Rte_PortSR_SetInitFlag_{0}(eRtePortSR_{0}_{1});", senderPort.Trusted ? "T" : "U", senderPort.Name));
            streamWriter.WriteLine("");
            WriteRte_WriteTriggers(senderPort, streamWriter);

            streamWriter.WriteLine("");
            streamWriter.WriteLine("  return RTE_E_OK;");
            streamWriter.WriteLine("}");
            streamWriter.WriteLine("");
        }

        /// <summary>
        /// Complex values are passed by const pointer and copied into the port member with
        /// sizeof(&lt;Type&gt;) bytes; the checks below pick the copy routine in the same order as
        /// WriteRte_ReadComplexType, so the reader and writer of one port use the same routine.
        /// </summary>
        private void WriteRte_WriteComplexType(SenderPort senderPort, StreamWriter streamWriter)
        {
            // write function header
            streamWriter.WriteLine(string.Format("Std_ReturnType Rte_Write_{0}(const {1}* ppara1)", senderPort.Name, senderPort.Type));
            streamWriter.WriteLine("{");
            // write function body

            // Wenn ein Wert nur von Runnables gelesen wird die vom Daten-Producer abhängen, dann kann das Copyfunktion verwendet werden.
            // Wird ein Wert aber von anderen Threads gelesen die auf anderen Cores laufen, dann müssen spezielle CopyFunktionen verwendet werden.
            if ((senderPort.IsWrittenByISR == true) || (senderPort.IsReadByISR == true))
            {
                // ISR involvement takes precedence over the other-task case and adds
                // HighestReadOrWriteIrqPriority with a u suffix as the fourth argument, e.g. a
                // priority of 5 gives '5u'.
                streamWriter.WriteLine(string.Format("  Rte_PortSR_CopyISR(&RtePortSR_{0}.{1}, ppara1, sizeof({2}), {3}u);", senderPort.Trusted ? "T" : "U", senderPort.Name, senderPort.Type, senderPort.HighestReadOrWriteIrqPriority));
            }
            else if (senderPort.IsReadByOtherTask == true)
            {
                streamWriter.WriteLine(string.Format("  Rte_PortSR_CopyThread(&RtePortSR_{0}.{1}, ppara1, sizeof({2}));", senderPort.Trusted ? "T" : "U", senderPort.Name, senderPort.Type));
            }
            else
            {
                streamWriter.WriteLine(string.Format("  Rte_PortSR_Copy(&RtePortSR_{0}.{1}, ppara1, sizeof({2}));", senderPort.Trusted ? "T" : "U", senderPort.Name, senderPort.Type));
            }
            streamWriter.WriteLine("");
            // The generated body sets the flag after the copy line; the readers turn this flag
            // into RTE_E_OK or RTE_E_NEVER_RECEIVED.
            streamWriter.WriteLine(string.Format("  Rte_PortSR_SetInitFlag_{0}(eRtePortSR_{0}_{1});", senderPort.Trusted ? "T" : "U", senderPort.Name));
            streamWriter.WriteLine("");


            WriteRte_WriteTriggers(senderPort, streamWriter);
            streamWriter.WriteLine("  return RTE_E_OK;");
            // write function end
            streamWriter.WriteLine("}");
            streamWriter.WriteLine("");
        }

        /// <summary>
        /// Emits one Rte_PortSR_Trigger per event runnable triggered by the port, addressed by that
        /// runnable's thread (trust flag and priority) and by its flag within that thread; with no
        /// triggered runnables nothing is written.
        /// </summary>
        private void WriteRte_WriteTriggers(SenderPort senderPort, StreamWriter streamWriter)
        {
            // If there is more than 1 subscriber of this data, we use TRIGGER_ENTRY/EXIT
            // in order to protect against IRQ-interference (stack filling up with same subscriber code called many times)
            bool addTriggerEntryExit = (senderPort.EventRunnablesThatAreTriggered.Count > 1) ? true : false;

            // Example: two subscribers produce ENTRY, two trigger lines and EXIT, while a single
            // subscriber produces just its trigger line.
            if (addTriggerEntryExit == true)
            {
                streamWriter.WriteLine("  RUNNABLE_TRIGGER_ENTRY");
            }
            // Write all EventRunnable trigger calls
            foreach (var eventRunnable in senderPort.EventRunnablesThatAreTriggered)
            {
                var threadName = string.Format("{0}_{1}", eventRunnable.Trusted ? "T" : "U", eventRunnable.Priority);
                streamWriter.WriteLine(string.Format("  Rte_PortSR_Trigger(eRteThread_{0}, eRteThreadFlag_{0}_{1});", threadName, eventRunnable.Name));
            }

            if (addTriggerEntryExit == true)
            {
                streamWriter.WriteLine("  RUNNABLE_TRIGGER_EXIT");
                streamWriter.WriteLine("");
            }
        }

        /// <summary>
        /// The generated reader copies the value even before any write and reports
        /// RTE_E_NEVER_RECEIVED until the port's init flag is set; Rte_DRead returns the stored
        /// value directly without checking the flag.
        /// </summary>
        private void WriteRte_ReadPrimitiveType(SenderPort senderPort, StreamWriter streamWriter)
        {
            streamWriter.WriteLine(string.Format("Std_ReturnType Rte_Read_{0}({1}* ppara1)", senderPort.Name, senderPort.Type));
            streamWriter.WriteLine("{");
            streamWriter.WriteLine(string.Format("  *ppara1 = RtePortSR_{0}.{1};", senderPort.Trusted ? "T" : "U", senderPort.Name));
            streamWriter.WriteLine("");
            streamWriter.WriteLine(string.Format("  return Rte_PortSR_GetInitFlag_{0}(eRtePortSR_{0}_{1}) ? RTE_E_OK : RTE_E_NEVER_RECEIVED;", senderPort.Trusted ? "T" : "U", senderPort.Name));
            streamWriter.WriteLine("}");
            streamWriter.WriteLine("");

            streamWriter.WriteLine(string.Format("{0} Rte_DRead_{1}(void)", senderPort.Type, senderPort.Name));
            streamWriter.WriteLine("{");
            streamWriter.WriteLine(string.Format("  return RtePortSR_{0}.{1};", senderPort.Trusted ? "T" : "U", senderPort.Name));
            streamWriter.WriteLine("}");
            streamWriter.WriteLine("");
        }

        /// <summary>
        /// Copies from the port member into the caller's buffer with the routine chosen by the same
        /// ISR, other-task and local checks as the writer, then reports status from the init flag
        /// as the primitive reader does.
        /// </summary>
        private void WriteRte_ReadComplexType(SenderPort senderPort, StreamWriter streamWriter)
        {
            streamWriter.WriteLine(string.Format("Std_ReturnType Rte_Read_{0}({1}* ppara1)", senderPort.Name, senderPort.Type));
            streamWriter.WriteLine("{");
            if ((senderPort.IsWrittenByISR == true) || (senderPort.IsReadByISR == true))
            {
                streamWriter.WriteLine(string.Format("  Rte_PortSR_CopyISR(ppara1, &RtePortSR_{0}.{1}, sizeof({2}), {3}u);", senderPort.Trusted ? "T" : "U", senderPort.Name, senderPort.Type, senderPort.HighestReadOrWriteIrqPriority));
            }
            else if (senderPort.IsReadByOtherTask == true)
            {
                streamWriter.WriteLine(string.Format("  Rte_PortSR_CopyThread(ppara1, &RtePortSR_{0}.{1}, sizeof({2}));", senderPort.Trusted ? "T" : "U", senderPort.Name, senderPort.Type));
            }
            else
            {
                streamWriter.WriteLine(string.Format("  Rte_PortSR_Copy(ppara1, &RtePortSR_{0}.{1}, sizeof({2}));", senderPort.Trusted ? "T" : "U", senderPort.Name, senderPort.Type));
            }
            streamWriter.WriteLine("");
            streamWriter.WriteLine(string.Format("  return Rte_PortSR_GetInitFlag_{0}(eRtePortSR_{0}_{1}) ? RTE_E_OK : RTE_E_NEVER_RECEIVED;", senderPort.Trusted ? "T" : "U", senderPort.Name));
            streamWriter.WriteLine("}");
            streamWriter.WriteLine("");
        }
    }
}
