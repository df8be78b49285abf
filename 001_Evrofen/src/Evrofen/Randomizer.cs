/*
 * Returns a random permutation of 0..length-1 using a Fisher–Yates shuffle; for example, length 3
 * may give [2,0,1]. A length of zero or less gives an empty array.
 */
using System;
using System.Collections.Generic;

namespace Evrofen
{
    public class Randomizer
    {
        public static int[] RandomIndices(int length)
        {
            List<int> result = new List<int>();
            for (int i = 0; i < length; i++)
            {
                result.Add(i);
            }

            System.Random rand = new System.Random();
            for (int i = result.Count - 1; i >= 0; --i)
            {
                // j ranges over 0..i inclusive, so an element may stay where it is.
                int j = rand.Next(0, i + 1);
                int tempIndex = result[i];
                result[i] = result[j];
                result[j] = tempIndex;
            }

            return result.ToArray();
        }
    }
}
