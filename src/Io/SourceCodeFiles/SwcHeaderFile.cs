/*
 * Writes the header of one software component. It consists of an include guard built from the
 * upper-cased component name, followed by a void(void) prototype for its init runnable, each
 * cyclic runnable and each event runnable, in that order. The component is fixed at construction,
 * and each WriteFile call rewrites the whole file.
 */
using MelteVia.Src.Data;
using MelteVia.Src.Exceptions;
using System;
using System.IO;

namespace MelteVia.Src.Io.SourceCodeFiles
{
    public class SwcHeaderFile : OutputFileBase
    {
        /// <summary>
        /// The component whose runnables are declared; the constructor sets it once.
        /// </summary>
        private SoftwareComponent SoftwareComponent { get; set; }

        public SwcHeaderFile(string filePath, DateTime lastWriteTimeInputfile, SoftwareComponent softwareComponent) : base(filePath, lastWriteTimeInputfile)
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
                CommonFileStuff.WriteFileHeader(streamWriter, Path.GetFileName(this.FilePath), string.Format("Header file for {0}", this.SoftwareComponent.Name));

                // Example: a component named Motor gets the guard __MOTOR_H.
                streamWriter.WriteLine(string.Format("#ifndef __{0}_H", this.SoftwareComponent.Name.ToUpper()));
                streamWriter.WriteLine(string.Format("#define __{0}_H", this.SoftwareComponent.Name.ToUpper()));
                streamWriter.WriteLine("");

                // Init runnable
                if (this.SoftwareComponent.InitRunnable != null)
                {
                    // Each runnable group is optional: a null init runnable or a null list just
                    // omits its prototypes, so the result is a header with only the guard when all
                    // three are absent.
                    streamWriter.WriteLine(string.Format("void {0}(void);", this.SoftwareComponent.InitRunnable.Name));
                }

                // Cyclic runnables
                if (this.SoftwareComponent.CyclicRunnable != null)
                {
                    foreach (var runnable in this.SoftwareComponent.CyclicRunnable)
                    {
                        streamWriter.WriteLine(string.Format("void {0}(void);", runnable.Name));
                    }
                }

                // Event runnables
                if (this.SoftwareComponent.EventRunnable != null)
                {
                    foreach (var runnable in this.SoftwareComponent.EventRunnable)
                    {
                        streamWriter.WriteLine(string.Format("void {0}(void);", runnable.Name));
                    }
                }

                streamWriter.WriteLine("");
                streamWriter.WriteLine(string.Format("#endif // __{0}_H", this.SoftwareComponent.Name.ToUpper()));

                ret = true;
            }
            catch (Exception e)
            {
                // The error carries the output path as well as the message, which tells apart the
                // per-component files that share ERROR_WRITING_SWC; false is returned.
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
