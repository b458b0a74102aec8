/*
 * One scheduling slot for a priority and trust pair, collecting runnable names and the largest
 * minimum stack size they ask for.
 */
using System.Collections.Generic;

namespace MelteVia.Src.Data
{
    public class Task
    {
        public bool Trusted { get; set; }

        public List<string> RunnableNames { get; set; } = new List<string>();

        public Priority Priority { get; set; }

        public uint StackSize { get; set; }
    }
}
