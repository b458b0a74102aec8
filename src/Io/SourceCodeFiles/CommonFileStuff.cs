/*
 * Static helpers that write fixed blocks of C source text through a StreamWriter the caller
 * supplies: a legal banner, a Doxygen-style file header, an include list and a starred section
 * banner. Each helper writes its lines in sequence and leaves the writer open, so the caller
 * decides the order of blocks and disposes the stream. The header takes its author line from
 * BuildInformation.
 */
using System.Collections.Generic;
using System.IO;

namespace MelteVia.Src.Io.SourceCodeFiles
{
    public class CommonFileStuff
    {
        /// <summary>
        /// Writes the same banner text on every call, followed by a blank line that separates it
        /// from whatever the caller writes next.
        /// </summary>
        public static void WriteLegalInformation(StreamWriter writetext)
        {
            writetext.WriteLine("//*****************************************************************************");
            writetext.WriteLine("// (C) Northwind Lamps Corp.");
            writetext.WriteLine("//     1 Sample Road, 00000 Sampletown");
            writetext.WriteLine("//");
            writetext.WriteLine("// Northwind Lamps Corp. owns all the rights to this work. ");
            writetext.WriteLine("// This work shall not be copied, reproduced, used, modified, transferred ");
            writetext.WriteLine("// or its information shall not be disclosed without the prior written ");
            writetext.WriteLine("// authorization of Northwind Lamps Corp. ");
            writetext.WriteLine("//*****************************************************************************");
            writetext.WriteLine("");
        }

        public static void WriteFileHeader(StreamWriter writetext, string fileName, string brief)
        {
            writetext.WriteLine("//-----------------------------------------------------------------------------");
            // The doubled backslash in the C# literal becomes a single backslash in the output,
            // forming the Doxygen \file command.
            writetext.WriteLine($"/// \\file {fileName}");
            writetext.WriteLine($"/// ");
            writetext.WriteLine($"/// \\brief {brief} ");
            writetext.WriteLine($"///");
            writetext.WriteLine($"/// \\descr ");
            writetext.WriteLine($"///");
            // The author tag holds the tool name, version and build date, which BuildInformation
            // caches after the first call.
            writetext.WriteLine($"/// \\author {BuildInformation.GetNameVersionDateOfExe()}");
            writetext.WriteLine($"/// ");
            writetext.WriteLine("//-----------------------------------------------------------------------------");
            writetext.WriteLine("");
        }

        /// <summary>
        /// Writes one quoted #include per entry, in list order. An empty list still yields the
        /// banner and a blank line, and a null list throws when the loop enumerates it.
        /// </summary>
        public static void WriteIncludes(StreamWriter writetext, List<string> headers)
        {
            writetext.WriteLine("// *****************************************************************************");
            writetext.WriteLine("// includes");
            writetext.WriteLine("// *****************************************************************************");
            foreach (string header in headers)
            {
                writetext.WriteLine($"#include \"{header}\"");
            }
            writetext.WriteLine("");
        }

        /// <summary>
        /// Unlike the other helpers, this one writes no blank line after the banner, so the
        /// caller's next line sits directly under it.
        /// </summary>
        public static void WriteFlowerBox(StreamWriter writetext, string name)
        {
            writetext.WriteLine("// *****************************************************************************");
            writetext.WriteLine($"// {name}");
            writetext.WriteLine("// *****************************************************************************");
        }
    }
}
