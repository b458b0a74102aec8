/*
 * Base class for each generated file. The constructor resolves the full path and records whether
 * an existing file was modified after the input file; Main uses that flag to skip regeneration
 * unless --force is given. Subclasses supply WriteFile.
 */
using MelteVia.Src.Data;
using System;
using System.IO;

namespace MelteVia
{
    public abstract class OutputFileBase
    {
        public string FilePath { get; private set; }
        public string FullFilePath { get; private set; }
        public bool NewerThanInputFile { get; set; }

        public abstract bool WriteFile(MelteViaXml xml);

        public OutputFileBase(string filePath, DateTime lastWriteTimeInputfile)
        {
            FilePath = filePath;
            // A null or empty path leaves FullFilePath null, which is the case for an optional
            // output that was not requested.
            if (!string.IsNullOrEmpty(FilePath))
            {
                FullFilePath = Path.GetFullPath(FilePath);
            }

            // A missing file is never treated as newer, so it is always generated.
            if (System.IO.File.Exists(filePath) == false)
            {
                NewerThanInputFile = false;
                return;
            }

            DateTime lastModified = System.IO.File.GetLastWriteTime(FilePath);
            NewerThanInputFile = (lastModified > lastWriteTimeInputfile);
        }
    }
}
