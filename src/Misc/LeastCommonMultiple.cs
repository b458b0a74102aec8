/*
 * Computes the least common multiple of the cyclic runnables' cycle times by folding pairwise
 * LCMs, each built on Euclid's greatest common factor; for example, 10, 20 and 25 give 20, then
 * 100. An empty list gives 0, and a single entry gives its own cycle time.
 */
using MelteVia.Src.Data;
using System.Collections.Generic;

namespace MelteVia
{
    public class LeastCommonMultiple
    {
        private static int Gcf(int a, int b)
        {
            while (b != 0)
            {
                int temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }

        public static int Lcm(int a, int b)
        {
            // Dividing before multiplying keeps the intermediate value small; for a=4 and b=6 this
            // computes 4/2*6 = 12.
            return (a / Gcf(a, b)) * b;
        }

        public static uint CalculateLcm(List<CyclicRunnable> cyclicRunnables)
        {
            uint lcm = 0;
            if (cyclicRunnables.Count < 1)
            {
                lcm = 0;
            }
            else if (cyclicRunnables.Count < 2)
            {
                lcm = cyclicRunnables[0].CycleTime;
            }
            else
            {
                lcm = cyclicRunnables[0].CycleTime;
                for (int i = 1; i < cyclicRunnables.Count; ++i)
                {
                    lcm = (uint)LeastCommonMultiple.Lcm((int)lcm, (int)cyclicRunnables[i].CycleTime);
                }
            }
            return lcm;
        }
    }
}
