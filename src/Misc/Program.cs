/*
 * Command-line entry point of the generator. Main parses the arguments and creates output objects
 * for Rte_Cfg.c, Rte_Cfg.h, Rte_Sct.h, the optional per-component .h/.c files and the optional
 * Visio drawing. It then loads the XML input and writes each output unless that output is newer
 * than the input and --force is absent. Errors collect in ErrorHandler, and the checks between
 * stages call ExitWithError, which ends the process. After loading, the Rte_Cfg.c and Rte_Cfg.h
 * objects also receive the error text, which is why they are built before the input is loaded.
 */
using MelteVia.Src.Data;
using MelteVia.Src.Exceptions;
using MelteVia.Src.Io.SourceCodeFiles;
using System;
using System.Collections.Generic;
using System.IO;

namespace MelteVia
{
    class Program
    {
        /// <summary>
        /// These names are joined to the RTE folder with a forward slash in Main.
        /// </summary>
        public static readonly string RteCfgDotCFileName = "Rte_Cfg.c";
        public static readonly string RteCfgDotHFileName = "Rte_Cfg.h";
        public static readonly string RteSctDotHFileName = "Rte_Sct.h";

        static void Main(string[] args)
        {
            PrintWelcomeMessage();

            // CheckArguments returns false only after recording CML_LINE_OPTIONS_MISSING, so
            // ExitWithError ends the process here; the return runs only if ExitWithError returns.
            if (CheckArguments(args, out string inputfile, out string rtefolder, out string swcfolder, out string layeredArchitecture, out bool force) == false)
            {
                // Abort generation because of wrong arguments
                ErrorHandler.ExitWithError();
                return;
            }
            PrintInputParameters(inputfile, rtefolder, layeredArchitecture, force);

            // The input's timestamp is the reference each output compares against when deciding
            // whether it is newer.
            DateTime lastWriteTimeInputfile = System.IO.File.GetLastWriteTime(inputfile);
            RteCfgDotC rteCfgDotC = new RteCfgDotC($"{rtefolder}/{RteCfgDotCFileName}", lastWriteTimeInputfile);
            RteCfgDotH rteCfgDotH = new RteCfgDotH($"{rtefolder}/{RteCfgDotHFileName}", lastWriteTimeInputfile);
            RteSctDotH rteSctDotH = new RteSctDotH($"{rtefolder}/{RteSctDotHFileName}", lastWriteTimeInputfile);
            // Built even when the path is empty, in which case FullFilePath stays null; the
            // drawing is handled further below only if a path was given.
            LayeredSoftwareArchitecture layeredSoftwareArchitecture = new LayeredSoftwareArchitecture(layeredArchitecture, lastWriteTimeInputfile);

            // Loading reports problems by recording errors, and HasErrors is the signal to stop
            // before anything is written.
            MelteViaXml xml = MelteViaXml.LoadFromFile(inputfile);
            if (ErrorHandler.HasErrors())
            {
                // Abort generation because of the errors found in the input file
                ErrorHandler.ExitWithError(rteCfgDotC, rteCfgDotH);
                return;
            }

            if (ErrorHandler.HasErrors())
            {
                // Abort generation because of the errors found in the input file
                ErrorHandler.ExitWithError(rteCfgDotC, rteCfgDotH);
                return;
            }

            // Per-component files are created only when --swcfolder is given. Each component
            // yields a header and an implementation file named after it; for example, Engine gives
            // Engine.h and Engine.c.
            List<OutputFileBase> swcOutputFiles = new List<OutputFileBase>();
            if (string.IsNullOrEmpty(swcfolder) == false)
            {
                foreach (var swc in xml.SoftwareComponents)
                {
                    swcOutputFiles.Add(new Src.Io.SourceCodeFiles.SwcHeaderFile($"{swcfolder}/{swc.Name}.h", lastWriteTimeInputfile, swc));
                    swcOutputFiles.Add(new Src.Io.SourceCodeFiles.SwcImplementationFile($"{swcfolder}/{swc.Name}.c", lastWriteTimeInputfile, swc));
                }
            }
            // ExitWithError ends the process when errors exist, so no return is needed after it.
            if (ErrorHandler.HasErrors())
            {
                // Abort generation because of the errors found in the input file
                ErrorHandler.ExitWithError(rteCfgDotC, rteCfgDotH);
            }

            // Every output follows the same rule: skip it if its existing file is newer than the
            // input and --force is absent, otherwise write it and report success. A false result
            // from WriteFile prints nothing here.
            if (rteCfgDotC.NewerThanInputFile && (force == false))
            {
                DebugOutput.WriteLine($"Generation of {rteCfgDotC.FullFilePath} was skipped, because it is newer than the input file {inputfile}");
            }
            else if (rteCfgDotC.WriteFile(xml))
            {
                DebugOutput.WriteLine($"{rteCfgDotC.FullFilePath} was generated successfully");
            }

            // Component files are written after Rte_Cfg.c and before Rte_Cfg.h, using the same
            // skip rule.
            foreach (var swcOutputFile in swcOutputFiles)
            {
                if (swcOutputFile.NewerThanInputFile && (force == false))
                {
                    DebugOutput.WriteLine($"Generation of {swcOutputFile.FullFilePath} was skipped, because it is newer than the input file {inputfile}");
                }
                else if (swcOutputFile.WriteFile(xml))
                {
                    DebugOutput.WriteLine($"{swcOutputFile.FullFilePath} was generated successfully");
                }
            }

            if (rteCfgDotH.NewerThanInputFile && (force == false))
            {
                DebugOutput.WriteLine($"Generation of {rteCfgDotH.FullFilePath} was skipped, because it is newer than the input file {inputfile}");
            }
            else if (rteCfgDotH.WriteFile(xml))
            {
                DebugOutput.WriteLine($"{rteCfgDotH.FullFilePath} was generated successfully");
            }

            if (rteSctDotH.NewerThanInputFile && (force == false))
            {
                DebugOutput.WriteLine($"Generation of {rteSctDotH.FullFilePath} was skipped, because it is newer than the input file {inputfile}");
            }
            else if (rteSctDotH.WriteFile(xml))
            {
                DebugOutput.WriteLine($"{rteSctDotH.FullFilePath} was generated successfully");
            }

            // Errors from the RTE and component writers stop the run before the Visio drawing is
            // opened.
            if (ErrorHandler.HasErrors())
            {
                // Abort generation because of the errors found in the input file
                ErrorHandler.ExitWithError(rteCfgDotC, rteCfgDotH);
            }

            // The drawing is optional and is handled only when --layeredArchitecture was given.
            if (string.IsNullOrEmpty(layeredArchitecture) == false)
            {
                if (layeredSoftwareArchitecture.NewerThanInputFile && (force == false))
                {
                    DebugOutput.WriteLine($"{layeredSoftwareArchitecture.FullFilePath} was skipped, because it is newer than the input file {inputfile}");
                }
                else if (layeredSoftwareArchitecture.WriteFile(xml))
                {
                    DebugOutput.WriteLine($"{layeredSoftwareArchitecture.FilePath} was updated/created successfully");
                }
            }

            // This final check uses the overload that passes no error text to the Rte_Cfg writers.
            if (ErrorHandler.HasErrors())
            {
                ErrorHandler.ExitWithError();
            }

            // Reached only when no errors were recorded, because ExitWithError would otherwise
            // have ended the process.
            PrintGoodbyeMessage();
        }

        static void PrintWelcomeMessage()
        {
            DebugOutput.WriteLine(BuildInformation.GetNameVersionDateOfExe());
            DebugOutput.WriteLine("http://wiki.example/doku.php?id=software:platform:rtegenerator");
            DebugOutput.WriteLine(BuildInformation.GetCopyright());
        }

        static void PrintGoodbyeMessage()
        {
            DebugOutput.WriteLine($"{BuildInformation.GetNameOfExe()} finished successfully");
        }

        static void PrintInputParameters(string inputfile, string rtefolder, string layeredArchitecture, bool force)
        {
            // Path.GetFullPath resolves relative paths against the current directory; the drawing
            // path is printed as given.
            DebugOutput.WriteLine(string.Format("Input file:              {0}", Path.GetFullPath(inputfile)));
            DebugOutput.WriteLine(string.Format("Rte generation folder:   {0}", Path.GetFullPath(rtefolder)));
            if (string.IsNullOrEmpty(layeredArchitecture) == false)
            {
                DebugOutput.WriteLine(string.Format("Layered A. file path:    {0}", layeredArchitecture));
            }
            if (force)
            {
                DebugOutput.WriteLine("Forcing generation of files (--force)");
            }
        }

        /// <summary>
        /// Finds each option as a substring anywhere in an argument and takes everything after it.
        /// A later argument overwrites an earlier one, and any argument containing --force sets
        /// force. For example, --inputfile=cfg.xml gives inputfile "cfg.xml".
        /// </summary>
        static bool CheckArguments(string[] args, out string inputfile, out string rtefolder, out string swcfolder, out string layeredArchitecture, out bool force)
        {
            inputfile = "";
            rtefolder = "";
            swcfolder = "";
            layeredArchitecture = "";
            force = false;

            // Checks the count before parsing: the input file and the RTE folder need two
            // arguments. Unrecognised arguments also count toward the minimum.
            if (args.Length < 2)
            {
                // At least input file and output folder must be set
                ErrorHandler.AddError(ErrorNumber.CML_LINE_OPTIONS_MISSING);
                return false;
            }

            foreach (string arg in args)
            {
                int index = arg.IndexOf("--inputfile=");
                if (index > -1)
                {
                    inputfile = arg.Substring(index + "--inputfile=".Length);
                }
                index = arg.IndexOf("--rtefolder=");
                if (index > -1)
                {
                    rtefolder = arg.Substring(index + "--rtefolder=".Length);
                }
                index = arg.IndexOf("--swcfolder=");
                if (index > -1)
                {
                    swcfolder = arg.Substring(index + "--swcfolder=".Length);
                }
                index = arg.IndexOf("--layeredArchitecture=");
                if (index > -1)
                {
                    layeredArchitecture = arg.Substring(index + "--layeredArchitecture=".Length);
                }
                index = arg.IndexOf("--force");
                if (index > -1)
                {
                    force = true;
                }
            }
            // Both required values must be non-empty after parsing, while --swcfolder and
            // --layeredArchitecture may stay empty.
            if ((inputfile == "") || (rtefolder == ""))
            {
                // At least input file and output folder must be set
                ErrorHandler.AddError(ErrorNumber.CML_LINE_OPTIONS_MISSING);
                return false;
            }
            return true;
        }
    }
}
