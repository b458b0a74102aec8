/*
 * Draws one random integer per process and keeps it in a single shared instance, so every caller
 * gets the same decimal text.
 */
using System;

namespace MelteVia.Src.Helpers
{
    public class RandomNumberProvider
    {
        public static readonly RandomNumberProvider Instance = new RandomNumberProvider();

        private int RandomNumber { get; set; }

        private RandomNumberProvider()
        {
            this.RandomNumber = new Random().Next(0, int.MaxValue);
        }

        public string GetRandomNumber()
        {
            return string.Format("{0}", this.RandomNumber);
        }
    }
}
