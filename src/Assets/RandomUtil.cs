/*
 * Shared random helpers that all draw from one System.Random instance.
 */
using System;

public class RandomUtil {
    private static Random random = new Random();
    public static bool RandomBool() {
        return random.NextDouble() < 0.5;
    }

    public static int RandomInt(int max) {
        return random.Next(max);
    }

    /// <summary>
    /// 根据传入个数的概率分级随机
    /// </summary>
    /// <param name="arr">等级概率，传入概率数可以灵活调整</param>
    /// <returns>等级序号</returns>
    public static int RandomGrade(params int[] arr) {
        // Picks an index with probability proportional to its weight. For example, weights (1,3)
        // give a total of 4: a draw of 0 returns 0, and draws of 1 to 3 return 1. Empty input
        // returns -1.
        int total = 0;
        foreach (int v in arr) {
            total += v;
        }
        int randomV = random.Next(total);

        int curSum = 0;
        for (int i = 0; i < arr.Length; i++) {
            curSum += arr[i];
            if (randomV < curSum)
                return i;
        }
        return -1;
    }
}
