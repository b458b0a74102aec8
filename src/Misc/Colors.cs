/*
 * Maps seven exact, case-sensitive color names to the matching shared System.Drawing brushes. Any
 * other name, including null, falls to the default branch and throws NotImplementedException.
 */
using System;
using System.Drawing;

namespace Helpers
{
    public class Colors
    {
        public static Brush GetBrushFromColorString(string nameOfColor)
        {
            switch (nameOfColor)
            {
                case "Yellow":
                    return Brushes.Yellow;

                case "DarkGray":
                    return Brushes.DarkGray;

                case "Orange":
                    return Brushes.Orange;

                case "DodgerBlue":
                    return Brushes.DodgerBlue;

                case "LightSeaGreen":
                    return Brushes.LightSeaGreen;

                case "IndianRed":
                    return Brushes.IndianRed;

                case "Black":
                    return Brushes.Black;

                // Callers must pass one of the names listed above, spelled exactly as shown.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
