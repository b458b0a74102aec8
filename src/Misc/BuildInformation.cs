using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace MelteVia
{
    public class BuildInformation
    {
        /// <summary>
        /// Stays null until the first GetNameVersionDateOfExe call and is reused afterwards.
        /// </summary>
        static string NameVersionDate;

        public static DateTime GetLinkerTimestampUtc(Assembly assembly)
        {
            return GetLinkerTimestampUtc(assembly.Location);
        }

        public static DateTime GetLinkerTimestampUtc(string filePath)
        {
            // Offset 60 in the DOS header holds the file offset of the PE signature. The COFF
            // TimeDateStamp lies 8 bytes past that signature: 4 signature bytes, then 2 Machine
            // bytes, then 2 section-count bytes.
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;

            // Only the first 2048 bytes are read, so the PE header must start within that range
            // for the offsets below to land inside the buffer.
            var buffer = new byte[2048];

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                stream.Read(buffer, 0, buffer.Length);

            var offset = BitConverter.ToInt32(buffer, c_PeHeaderOffset);
            var secondsSince1970 = BitConverter.ToInt32(buffer, offset + c_LinkerTimestampOffset);
            // The stamp counts seconds since the Unix epoch in UTC; for example, a value of 86400
            // yields one day after the epoch at midnight.
            var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return dt.AddSeconds(secondsSince1970);
        }

        public static string GetNameVersionDateOfExe()
        {
            if (NameVersionDate == null)
            {
                var assembly = Assembly.GetExecutingAssembly();
                var assemblyName = assembly.GetName();
                var version = assemblyName.Version;
                var date = GetLinkerTimestampUtc(assembly);
                var cultureEnUs = new CultureInfo("en-US");
                // The fixed en-US culture keeps the month abbreviation in English whatever the
                // machine's locale is.
                string formattedDate = date.ToString("MMM dd yyyy", cultureEnUs);
                NameVersionDate = $"{assemblyName.Name} version {version.Major}.{version.Minor} from {formattedDate}";
            }
            return NameVersionDate;
        }

        public static string GetNameOfExe()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName();
            return $"{assemblyName.Name}";
        }

        public static string GetCopyright()
        {

            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            return $"{versionInfo.LegalCopyright} {versionInfo.CompanyName}";
        }

        public static int GetMajorVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName();
            return assemblyName.Version.Major;
        }

        public static int GetMinorVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName();
            return assemblyName.Version.Minor;
        }
    }
}
