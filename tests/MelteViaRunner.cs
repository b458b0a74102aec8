/*
 * Gives each test a private temporary folder, writes input XML into it and starts the tool with
 * that folder as working directory. It then reads back the tool's standard output and generated
 * files, and Dispose removes the folder again.
 */
using System;
using System.Diagnostics;
using System.IO;
using MelteVia.Src.Data;

namespace MelteVia.Tests
{
    // Starts the built MelteVia.exe as its own process: Program.Main ends the process on errors
    // and ErrorHandler keeps its errors in a static list.
    public class MelteViaRunner : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps tests that run at the same time from sharing or deleting
        /// each other's files.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "MelteViaTests", Guid.NewGuid().ToString("N"));
        public string Output { get; private set; }

        public MelteViaRunner()
        {
            Directory.CreateDirectory(Folder);
        }

        public string InFolder(string relativePath)
        {
            return Path.Combine(Folder, relativePath);
        }

        public string WriteInput(string xml, string fileName = "Config.xml")
        {
            System.IO.File.WriteAllText(InFolder(fileName), xml);
            return InFolder(fileName);
        }

        public string Read(string relativePath)
        {
            // Carriage returns are stripped so assertions can use "\n" whatever line endings the
            // tool writes.
            return System.IO.File.ReadAllText(InFolder(relativePath)).Replace("\r", "");
        }

        public int Run(params string[] args)
        {
            string exe = typeof(MelteViaXml).Assembly.Location;
            string arguments = string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\""));
            // Under Mono the tool assembly is started through the mono launcher, with its path as
            // the first argument; elsewhere it is executed directly.
            bool onMono = Type.GetType("Mono.Runtime") != null;
            var startInfo = new ProcessStartInfo(onMono ? "mono" : exe, onMono ? "\"" + exe + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Folder,
            };
            using (var process = Process.Start(startInfo))
            {
                // Output is read to the end before WaitForExit so that a full output pipe cannot
                // block the child while the test waits for it to exit.
                Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
