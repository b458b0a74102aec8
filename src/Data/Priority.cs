/*
 * Priority levels: HH to LL map to the tasks, and INT is reported by ports owned by ISR runnables.
 */
namespace MelteVia.Src.Data
{
    public enum Priority : int
    {
        HH = 0,
        HL = 1,
        LH = 2,
        LL = 3,
        INT = 4
    }
}
