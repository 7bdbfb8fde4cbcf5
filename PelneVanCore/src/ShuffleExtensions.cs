/*
 * Reversibly permutes a string's characters with a Fisher–Yates shuffle seeded by an integer key;
 * GetShuffleExchanges replays the same swap targets, so DeShuffle undoes Shuffle by applying them
 * in reverse.
 */
using System;
using System.Linq;

namespace PelneVan.Core;

public static class ShuffleExtensions
{
    public static int[] GetShuffleExchanges(int size, int key)
    {
        // An empty string gives size - 1 = -1, which Max turns into zero exchanges.
        var exchanges = new int[Math.Max(size - 1, 0)];
        var rand = new Random(key); // Use a known seed for deterministic shuffling.
        for (int i = size - 1; i > 0; i--)
        {
            int n = rand.Next(i + 1);
            // Slot 0 holds the target for i = size - 1; for size 4, slots 0, 1 and 2 pair with i =
            // 3, 2 and 1.
            exchanges[size - 1 - i] = n; // Record exchanged index for deshuffle.
        }
        return exchanges;
    }

    public static string Shuffle(this string toShuffle, int key)
    {
        int size = toShuffle.Length;
        var arr = toShuffle.ToArray();
        var exchanges = GetShuffleExchanges(size, key);
        for (int i = size - 1; i > 0; i--)
        {
            int n = exchanges[size - 1 - i];
            (arr[n], arr[i]) = (arr[i], arr[n]);
        }
        return new string(arr);
    }

    public static string DeShuffle(this string shuffled, int key)
    {
        int size = shuffled.Length;
        var arr = shuffled.ToArray();
        var exchanges = GetShuffleExchanges(size, key);
        // Going up from i = 1 reads the same slot as Shuffle used for that i, so the last swap is
        // undone first.
        for (int i = 1; i < size; i++)
        {
            // We can just swap the same indexes in reverse order.
            int n = exchanges[size - i - 1];
            (arr[n], arr[i]) = (arr[i], arr[n]);
        }

        return new string(arr);
    }
}
