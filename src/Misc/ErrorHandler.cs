/*
 * Collects errors during a run and reports them at exit. AddError stores an ErrorNumber with its
 * detail strings, and HasErrors tells Main whether to stop. ExitWithError prints every message,
 * can also pass them as a C #error directive to the Rte_Cfg.c and Rte_Cfg.h writers, and then ends
 * the process with the first error's number as its exit code. Message text comes from the
 * AllErrors format table, filled in by Error.GetConsoleMessage. All state is static, so errors
 * accumulate across the whole process.
 */
using MelteVia.Src.Exceptions;
using MelteVia.Src.Io.SourceCodeFiles;
using System;
using System.Collections.Generic;

namespace MelteVia
{
    /// <summary>
    /// One recorded error. Its number selects a format string in ErrorHandler.AllErrors, and
    /// Details fills that string's placeholders in order.
    /// </summary>
    public class Error
    {
        public ErrorNumber ErrorNumber { get; set; }
        public List<string> Details { get; set; }

        public Error()
        {
            Details = new List<string>();
        }

        /// <summary>
        /// Picks the string.Format overload by detail count. For example,
        /// TWO_RUNNABLES_WITH_SAME_NAME with Details ["Init"] gives "XML Input file: Two runnable
        /// with same name (Init) found". Four or more details return an empty string, and an
        /// ErrorNumber missing from AllErrors throws KeyNotFoundException.
        /// </summary>
        public string GetConsoleMessage()
        {
            switch (Details.Count)
            {
                // With no details the format string is returned unchanged, so braces in it are not
                // parsed as placeholders.
                case 0:
                    return ErrorHandler.AllErrors[ErrorNumber];
                case 1:
                    return string.Format(ErrorHandler.AllErrors[ErrorNumber], Details[0]);
                case 2:
                    return string.Format(ErrorHandler.AllErrors[ErrorNumber], Details[0], Details[1]);
                case 3:
                    return string.Format(ErrorHandler.AllErrors[ErrorNumber], Details[0], Details[1], Details[2]);
                default:
                    return "";
            }
        }
    }

    public class ErrorHandler
    {
        /// <summary>
        /// Holds the format string for each error. Its placeholder count must not exceed the number
        /// of details passed to AddError, because string.Format throws FormatException for an index
        /// beyond the supplied arguments.
        /// </summary>
        public static readonly Dictionary<ErrorNumber, string> AllErrors = new Dictionary<ErrorNumber, string>()
        {
            { ErrorNumber.CML_LINE_OPTIONS_MISSING,             "Command line option missing. Syntax: MelteVia.exe --inputfile=<MyConfig>.xml --rtefolder=<folder path> \r\n"
                                                                + "(optional)--layeredArchitecture=<file path to visio> \r\n"
                                                                + "(optional)--force" },
            { ErrorNumber.XML_INPUT_FILE_ERROR_1,               "XML input file error: {0}" },
            { ErrorNumber.XML_INPUT_FILE_ERROR_2,               "XML input file error: {0} ({1})" },
            { ErrorNumber.XML_SCHEMA_VALIDATION_WARNING,        "XML input file schema warning: Matching schema not found.  No validation occurred. {0}" },
            { ErrorNumber.XML_SCHEMA_VALIDATION_ERROR,          "XML input file schema validation error: {0}" },          
            { ErrorNumber.ERROR_WRITING_RTEGENDOT_H,            "Error writing Rte_Gen.h: {0}" },
            { ErrorNumber.ERROR_WRITING_RTEGENDOT_C,            "Error writing Rte_Gen.c: {0}" },
            { ErrorNumber.ONE_RUNNABLE_HAS_NO_NAME,             "XML Input file: One runnable has no name" },             
            { ErrorNumber.TWO_RUNNABLES_WITH_SAME_NAME,         "XML Input file: Two runnable with same name ({0}) found" },  
            { ErrorNumber.PRIORITY_MISSING,                     "XML Input file: Priority missing for runnable ({0})" },     
            { ErrorNumber.INVALID_PRIORITY,                     "XML Input file: Priority ({0}) is invalid for runnable {1}. Valid values are HH, HL, LH and LL" },   
            { ErrorNumber.ERROR_WRITING_LAYERED_SOFWARE,        "Error writing {0}: {1}" },
            { ErrorNumber.ERROR_WRITING_RTESCTDOT_H,            "Error writing Rte_Sct.h: {0}" },
            { ErrorNumber.ERROR_WRITING_SWC,                    "Error writing {0}: {1}" },
            { ErrorNumber.ERROR_HAS_NO_SENDER,                  "XML input file error: Receiver Port {0} has no sender" },
            { ErrorNumber.ERROR_MORE_THAN_31_RUNNABLES_PER_PRIORITYLEVEL,                  "There are more than 31 runnables with priority {0} and {1}" },
            { ErrorNumber.ERROR_OFFSET_IS_LARGER_THAN_CYCLETIME,                  "The offset ({0}) in the cyclic runnable \"{1}\" is larger than the cycle time ({2}). " },
        };

        /// <summary>
        /// AddError creates this list on first use; while it is still null, HasErrors reports no
        /// errors.
        /// </summary>
        private static List<Error> Errors { get; set; }

        /// <summary>
        /// Because the parameter is params, callers pass details inline, e.g.
        /// AddError(ErrorNumber.INVALID_PRIORITY, "XX", "Run1") fills {0} and {1}.
        /// </summary>
        public static void AddError(ErrorNumber errorNumber, params string[] list)
        {
            if (Errors == null)
            {
                Errors = new List<Error>();
            }
            Error error = new Error { ErrorNumber = errorNumber, };
            error.Details.AddRange(list);
            Errors.Add(error);
        }

        public static bool HasErrors()
        {
            if (Errors == null || Errors.Count <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing when no errors are recorded, so callers may call it unconditionally;
        /// otherwise the process terminates inside this call.
        /// </summary>
        public static void ExitWithError()
        {
            if (HasErrors())
            {
                WriteConsoleMessage();
                // The exit code is the first recorded error's enum value; later errors appear only
                // in the printed text.
                Environment.Exit((int)Errors[0].ErrorNumber);
            }
        }
        /// <summary>
        /// Either file object may be null. Each non-null one receives the #error text from
        /// GetFileMessage before the process exits.
        /// </summary>
        public static void ExitWithError(RteCfgDotC rteCfgDotC, RteCfgDotH rteCfgDotH)
        {
            if (HasErrors())
            {
                WriteConsoleMessage();
                
                if (rteCfgDotC != null)
                {
                    rteCfgDotC.WriteRteGenDotC(GetFileMessage());
                }
                if (rteCfgDotH != null)
                {
                    rteCfgDotH.WriteRteGenDotH(GetFileMessage());
                }
                Environment.Exit((int)Errors[0].ErrorNumber);
            }
        }

        private static void WriteConsoleMessage()
        {
            string message = "Error(s) occured: \r\n";
            foreach (Error e in Errors)
            {
                message += e.GetConsoleMessage() + "\r\n";
            }
            // Trims the final line break so that Console.WriteLine does not print an extra empty
            // line.
            message = message.TrimEnd('\n', '\r');
            Console.WriteLine(message);
        }

        /// <summary>
        /// Builds one multi-line C #error directive. Each message ends with a backslash line
        /// continuation, a newline and indentation, and the trailing continuation is trimmed before
        /// the closing quote. For errors A and B this gives #error "A\ with B on the next, indented
        /// line.
        /// </summary>
        private static string GetFileMessage()
        {
            string message = "#error \"";
            foreach (Error e in Errors)
            {
                message += e.GetConsoleMessage() + "\\\r\n        ";
            }
            message = message.TrimEnd('\\', '\n', '\r', ' ');
            message += "\"";
            return message;
        }
    }
}
