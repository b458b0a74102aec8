/*
 * Generates Rte_Cfg.h, the header whose macros and enums the generated C source indexes into.
 * WriteFile writes the stack-size macros first, outside the SCATTER_LOAD guard, and everything
 * else inside it: version macros, the generation ID, includes, cyclic runnable indices, the two
 * port enums, per-task thread flags, extern declarations of the runnables and the port function
 * prototypes. The indices are taken from list positions in the model, so C source generated from
 * the same lists in the same order agrees with them.
 */
using MelteVia.Src.Data;
using MelteVia.Src.Exceptions;
using MelteVia.Src.Helpers;
using System;
using System.Collections.Generic;
using System.IO;

namespace MelteVia.Src.Io.SourceCodeFiles
{
    public class RteCfgDotH : OutputFileBase
    {
        public RteCfgDotH(string filePath, DateTime lastWriteTimeInputfile) : base(filePath, lastWriteTimeInputfile)
        {
        }

        /// <summary>
        /// Writes supplied text verbatim, after creating the directory, and overwrites the file;
        /// exceptions propagate to the caller.
        /// </summary>
        public void WriteRteGenDotH(string fileText)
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
        /// Returns true only after the closing #endif lines are written; on any exception the error
        /// is recorded, false is returned and the partly written header is left behind.
        /// </summary>
        public override bool WriteFile(MelteViaXml xml)
        {
            bool ret = false;
            StreamWriter streamWriter = null;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this.FilePath));
                streamWriter = new StreamWriter(this.FilePath);

                CommonFileStuff.WriteLegalInformation(streamWriter);
                CommonFileStuff.WriteFileHeader(streamWriter, Path.GetFileName(this.FilePath), "Configuration of the RTE.");

                streamWriter.WriteLine("#ifndef __RTE_CFG_H");
                streamWriter.WriteLine("#define __RTE_CFG_H");
                streamWriter.WriteLine("");

                streamWriter.WriteLine("// Rte_Threads (stack sizes)");
                // Every task gets a stack-size macro in hexadecimal; for example, an untrusted
                // task of priority 2 with StackSize 1024 gives '#define RTE_THREAD_U_2   0x400'.
                foreach (var task in xml.Tasks)
                {
                    streamWriter.WriteLine(string.Format("#define RTE_THREAD_{0}_{1}   0x{2:X}", task.Trusted ? "T" : "U", task.Priority, task.StackSize));
                }

                streamWriter.WriteLine("");
                streamWriter.WriteLine("// the following part is NOT included in the linker scatter file!");
                streamWriter.WriteLine("#ifndef SCATTER_LOAD");
                streamWriter.WriteLine("");

                streamWriter.WriteLine(string.Format("#define MELTEVIA_VERSION_MAJOR {0}", BuildInformation.GetMajorVersion()));
                streamWriter.WriteLine(string.Format("#define MELTEVIA_VERSION_MINOR {0}", BuildInformation.GetMinorVersion()));
                // Uses the same shared random value as RTE_CFG_C_ID and RTE_SCT_H_ID, which the C
                // source compares against.
                streamWriter.WriteLine(string.Format("#define RTE_CFG_H_ID {0}", RandomNumberProvider.Instance.GetRandomNumber()));
                streamWriter.WriteLine("");
                var includeFiles = new List<string>()
                {
                    "Std_Types.h"
                    , "stdint.h"
                    , "Rte.h"
                };

                // Model-supplied includes follow the three fixed ones, in their listed order.
                foreach (var include in xml.RteCfgIncludes)
                {
                    includeFiles.Add(include.FilePath);
                }

                CommonFileStuff.WriteIncludes(streamWriter, includeFiles);
                CommonFileStuff.WriteFlowerBox(streamWriter, "typedefinitions");
                int i;
                // Each cyclic runnable gets its list index as its RTECYC value, and after the loop
                // i equals the count, so RTECYC_RunnableCount is 0u for an empty list. Example:
                // runnable Foo at index 2 with cycle 10 and offset 3 gives '#define RTECYC_Foo 2u
                // ' padded to 40 columns, then '// 2 : Cycle/Offset = 10/3'.
                for (i = 0; i < xml.CyclicRunnables.Count; i++)
                {
                    CyclicRunnable rteCyclicRunnable = xml.CyclicRunnables[i];
                    string part1 = string.Format("#define RTECYC_{0} {1}u ", rteCyclicRunnable.Name, i);
                    string part2 = string.Format("{0}/{1}", rteCyclicRunnable.CycleTime, rteCyclicRunnable.Offset);
                    streamWriter.WriteLine(string.Format("{0, -40}// {1} : Cycle/Offset = {2, 4}", part1, i, part2));
                }
                streamWriter.WriteLine(string.Format("#define RTECYC_RunnableCount {0}u", i));
                streamWriter.WriteLine("");

                // Ports are numbered in two separate enums by their Trusted flag; each enum starts
                // at 0, and its trailing Count enumerator equals the number of ports in that
                // group.
                Write_eRtePortSR_T_t(streamWriter, xml);
                Write_eRtePortSR_U_t(streamWriter, xml);

                foreach (var task in xml.Tasks)
                {
                    // Flag values are positions in RunnableNames and match the order of the
                    // function array Rte_Cfg.c emits for the same task; the Count macro is written
                    // even when a task has no runnables, giving 0u.
                    for (int runnableIndex = 0; runnableIndex < task.RunnableNames.Count; runnableIndex++)
                    {
                        streamWriter.WriteLine(string.Format("#define eRteThreadFlag_{0}_{1}_{2} {3}u", task.Trusted ? "T" : "U", task.Priority, task.RunnableNames[runnableIndex], runnableIndex));
                    }

                    streamWriter.WriteLine(string.Format("#define eRteThreadFlag_{0}_{1}_Count {2}u", task.Trusted ? "T" : "U", task.Priority, task.RunnableNames.Count));
                    streamWriter.WriteLine("");
                }


                streamWriter.WriteLine("");
                CommonFileStuff.WriteFlowerBox(streamWriter, "external declarations");
                // Declares every init, cyclic and event runnable as a void(void) function, the
                // names that the tables in Rte_Cfg.c refer to.
                foreach (var initRunnable in xml.InitRunnables)
                {
                    streamWriter.WriteLine(string.Format("extern void {0}(void);", initRunnable.Name));
                }

                foreach (var cyclicRunnable in xml.CyclicRunnables)
                {
                    streamWriter.WriteLine(string.Format("extern void {0}(void);", cyclicRunnable.Name));
                }

                foreach (var eventRunnable in xml.EventRunnables)
                {
                    streamWriter.WriteLine(string.Format("extern void {0}(void);", eventRunnable.Name));
                }

                streamWriter.WriteLine("");

                CommonFileStuff.WriteFlowerBox(streamWriter, "function prototypes");
                // Primitive ports get a by-value writer and an Rte_DRead accessor, complex ports a
                // const-pointer writer, and every port gets a pointer-based Rte_Read, matching the
                // definitions WriteRte_ReadAndWrite generates.
                foreach (var senderPort in xml.SenderPorts)
                {
                    if (senderPort.PrimitiveType == true)
                    {
                        streamWriter.WriteLine(string.Format("Std_ReturnType Rte_Write_{0}({1} ppara1);", senderPort.Name, senderPort.Type));
                        streamWriter.WriteLine(string.Format("{0} Rte_DRead_{1}(void);", senderPort.Type, senderPort.Name));
                    }
                    else
                    {
                        streamWriter.WriteLine(string.Format("Std_ReturnType Rte_Write_{0}(const {1}* ppara1);", senderPort.Name, senderPort.Type));
                    }
                    streamWriter.WriteLine(string.Format("Std_ReturnType Rte_Read_{0}({1}* ppara1);", senderPort.Name, senderPort.Type));
                }
                streamWriter.WriteLine("");

                streamWriter.WriteLine("");
                streamWriter.WriteLine("#endif // SCATTER_LOAD");
                streamWriter.WriteLine("");
                streamWriter.WriteLine("#endif // __RTE_CFG_H");
                streamWriter.WriteLine("");

                ret = true;
            }
            catch (Exception e)
            {
                // Any exception is recorded with its message under the header's own error number.
                ErrorHandler.AddError(Src.Exceptions.ErrorNumber.ERROR_WRITING_RTEGENDOT_H, e.Message);
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Lists ports whose Trusted flag is set, in model order, using the same filter and order
        /// as the RtePortSR_T struct members.
        /// </summary>
        private void Write_eRtePortSR_T_t(StreamWriter writetext, MelteViaXml xml)
        {
            writetext.WriteLine("typedef enum");
            writetext.WriteLine("{");
            foreach (var senderPort in xml.SenderPorts)
            {
                if (senderPort.Trusted)
                {
                    writetext.WriteLine(string.Format("  eRtePortSR_T_{0},", senderPort.Name));
                }
            }
            writetext.WriteLine("  eRtePortSR_T_Count");
            writetext.WriteLine("}eRtePortSR_T_t;");
            writetext.WriteLine("");
        }

        /// <summary>
        /// Counterpart for ports whose Trusted flag is clear, matching the RtePortSR_U struct
        /// members.
        /// </summary>
        private void Write_eRtePortSR_U_t(StreamWriter writetext, MelteViaXml xml)
        {
            writetext.WriteLine("typedef enum");
            writetext.WriteLine("{");
            foreach (var senderPort in xml.SenderPorts)
            {
                if (!senderPort.Trusted)
                {
                    writetext.WriteLine(string.Format("  eRtePortSR_U_{0},", senderPort.Name));
                }
            }
            writetext.WriteLine("  eRtePortSR_U_Count");
            writetext.WriteLine("}eRtePortSR_U_t;");
            writetext.WriteLine("");
        }
    }
}
