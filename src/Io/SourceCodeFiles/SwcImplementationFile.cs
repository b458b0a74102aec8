/*
 * Writes a starter implementation file for one software component. It includes the component's own
 * header and ../Rte/Rte_Cfg.h, then emits an empty body holding a placeholder comment for the init
 * runnable, each cyclic runnable and each event runnable, in the same order as the header's
 * prototypes. The StreamWriter constructor truncates any existing file, so each call replaces the
 * previous contents, including code added to the bodies.
 */
using MelteVia.Src.Data;
using MelteVia.Src.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;

namespace MelteVia.Src.Io.SourceCodeFiles
{
    public class SwcImplementationFile : OutputFileBase
    {
        private SoftwareComponent SoftwareComponent { get; set; }

        /// <summary>
        /// Stores the component; its Name forms the '&lt;Name&gt;.h' include, the same name
        /// SwcHeaderFile builds its include guard from.
        /// </summary>
        public SwcImplementationFile(string filePath, DateTime lastWriteTimeInputfile, SoftwareComponent softwareComponent) : base(filePath, lastWriteTimeInputfile)
        {
            this.SoftwareComponent = softwareComponent;
        }

        public override bool WriteFile(MelteViaXml xml)
        {
            bool ret = false;
            StreamWriter streamWriter = null;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this.FilePath));
                streamWriter = new StreamWriter(this.FilePath);

                CommonFileStuff.WriteLegalInformation(streamWriter);
                CommonFileStuff.WriteFileHeader(streamWriter, Path.GetFileName(this.FilePath), string.Format("Implementation file for {0}", this.SoftwareComponent.Name));

                // The Rte_Cfg.h include is a relative path, so it resolves only when an Rte
                // directory sits beside this file's directory or on the include path.
                List<string> includes = new List<string>()
                {
                    string.Format("{0}.h", this.SoftwareComponent.Name)
                    , "../Rte/Rte_Cfg.h"
                };

                CommonFileStuff.WriteIncludes(streamWriter, includes);

                // Init runnable
                if (this.SoftwareComponent.InitRunnable != null)
                {
                    // Bodies take no parameters and return nothing, matching the void(void)
                    // prototypes; null runnable groups are skipped as in the header.
                    streamWriter.WriteLine(string.Format("void {0}(void)", this.SoftwareComponent.InitRunnable.Name));
                    streamWriter.WriteLine("{");
                    streamWriter.WriteLine("  // My implementation");
                    streamWriter.WriteLine("}");
                }

                // Cyclic runnables
                if (this.SoftwareComponent.CyclicRunnable != null)
                {
                    foreach (var runnable in this.SoftwareComponent.CyclicRunnable)
                    {
                        streamWriter.WriteLine(string.Format("void {0}(void)", runnable.Name));
                        streamWriter.WriteLine("{");
                        streamWriter.WriteLine("  // My implementation");
                        streamWriter.WriteLine("}");
                    }
                }

                // Event runnables
                if (this.SoftwareComponent.EventRunnable != null)
                {
                    foreach (var runnable in this.SoftwareComponent.EventRunnable)
                    {
                        streamWriter.WriteLine(string.Format("void {0}(void)", runnable.Name));
                        streamWriter.WriteLine("{");
                        streamWriter.WriteLine("  // My implementation");
                        streamWriter.WriteLine("}");
                    }
                }

                streamWriter.WriteLine("");

                ret = true;
            }
            catch (Exception e)
            {
                // Failures are recorded with the output path and the message, and false is
                // returned.
                ErrorHandler.AddError(ErrorNumber.ERROR_WRITING_SWC, this.FilePath, e.Message);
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
    }
}
