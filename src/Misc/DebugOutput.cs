/*
 * Sends the tool's progress messages to standard output through a single static method.
 */
using System;

namespace MelteVia
{
    public class DebugOutput
    {
        public static void WriteLine(string text)
        {
            Console.WriteLine(text);
        }
    }
}
