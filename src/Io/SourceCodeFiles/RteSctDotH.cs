/*
 * Generates the scatter header for the linker. After the shared generation ID, it lists the object
 * files of software components whose Trusted flag is set under #ifdef SWC_T and of those with it
 * unset under #ifdef SWC_U, each object followed by SWC_ATTR. WriteAllSourceCodeFiles turns each
 * component's file list into object names.
 */
using MelteVia.Src.Data;
using MelteVia.Src.Exceptions;
using MelteVia.Src.Helpers;
using System;
using System.IO;

namespace MelteVia.Src.Io.SourceCodeFiles
{
    public class RteSctDotH : OutputFileBase
    {
        public RteSctDotH(string filePath, DateTime lastWriteTimeInputfile) : base(filePath, lastWriteTimeInputfile)
        {
        }

        /// <summary>
        /// Returns true once both groups are written; on any exception the error is recorded and
        /// false is returned.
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
                CommonFileStuff.WriteFileHeader(streamWriter, Path.GetFileName(this.FilePath), "Scatter file for the Keil linker");

                // Must be the same value as RTE_CFG_C_ID, which Rte_Cfg.c checks with #if.
                streamWriter.WriteLine(string.Format("#define RTE_SCT_H_ID {0}", RandomNumberProvider.Instance.GetRandomNumber()));
                streamWriter.WriteLine("");

                streamWriter.WriteLine("#ifdef SWC_T");
                foreach (var swc in xml.SoftwareComponents)
                {
                    if (swc.Trusted == true)
                    {
                        this.WriteAllSourceCodeFiles(streamWriter, swc);
                    }
                }
                streamWriter.WriteLine("#endif");
                streamWriter.WriteLine("");
                streamWriter.WriteLine("#ifdef SWC_U");
                foreach (var swc in xml.SoftwareComponents)
                {
                    if (swc.Trusted == false)
                    {
                        this.WriteAllSourceCodeFiles(streamWriter, swc);
                    }
                }
                streamWriter.WriteLine("#endif");
                streamWriter.WriteLine("");

                ret = true;
            }
            catch (Exception e)
            {
                ErrorHandler.AddError(Src.Exceptions.ErrorNumber.ERROR_WRITING_RTESCTDOT_H, e.Message);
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
        /// A component with a null or empty file list is represented by '&lt;Name&gt;.o'. Otherwise
        /// each file name loses only its last extension: 'Ctrl.c' gives 'Ctrl.o' and 'a.b.c' gives
        /// 'a.b.o', while a name with no dot, or whose only dot is its first character, is kept
        /// whole before '.o' is appended.
        /// </summary>
        private void WriteAllSourceCodeFiles(StreamWriter writetext, SoftwareComponent softwareComponent)
        {
            writetext.WriteLine(string.Format("// {0}", softwareComponent.Name));
            if (((softwareComponent.Files == null)) || (softwareComponent.Files.Count == 0))
            {
                writetext.WriteLine(string.Format("{0}.o SWC_ATTR", softwareComponent.Name));
            }
            else
            {
                foreach (Src.Data.File file in softwareComponent.Files)
                {
                    string path = file.Name;
                    int dotIndex = file.Name.LastIndexOf('.');
                    if (dotIndex > 0)
                    {
                        path = file.Name.Substring(0, dotIndex);
                    }
                    writetext.WriteLine(string.Format("{0}.o SWC_ATTR", path));
                }
            }
        }
    }
}
