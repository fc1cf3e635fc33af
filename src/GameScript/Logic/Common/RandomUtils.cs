/*
 * Provides game randomness from one static System.Random seeded with 0, so every run yields the
 * same sequence. Because all callers share that one generator, each result depends on the order
 * and count of all earlier calls.
 */
using System.Collections.Generic;

/// <summary>
/// 随机工具；固定种子，同样的操作得到同样的结果
/// </summary>
public static class RandomUtils
{
    private static System.Random m_Random = new System.Random(0);

    /// 整数随机，包含min和max
    public static int GetRandom(int min, int max)
    {
        if (max < min)
        {
            return min;
        }
        // Next excludes its upper bound, so the +1 makes max reachable: GetRandom(2, 5) returns 2
        // to 5. When max < min it returns min without drawing, so the sequence does not advance.
        return m_Random.Next(min, max + 1);
    }

    public static float GetRandom(float min, float max)
    {
        // Scales NextDouble, which lies in [0, 1), onto the span starting at min.
        return min + (float)m_Random.NextDouble() * (max - min);
    }

    /// 按几率命中：>=1必中，<=0必不中
    public static bool GetRandomHit(float rate)
    {
        // Rates of 1 or above and 0 or below return without drawing a number.
        if (rate >= 1)
        {
            return true;
        }
        if (rate <= 0)
        {
            return false;
        }
        return m_Random.NextDouble() < rate;
    }

    public static T GetRandomElm<T>(IList<T> list)
    {
        // A null or empty list returns default(T) without drawing.
        if (list == null || list.Count <= 0)
        {
            return default(T);
        }
        return list[m_Random.Next(0, list.Count)];
    }

    /// 按权重命中，返回下标，无可命中时返回-1
    public static int GetWeightHit(List<int> weights)
    {
        int total = 0;
        for (int i = 0; i < weights.Count; i++)
        {
            total += weights[i] > 0 ? weights[i] : 0;
        }
        if (total <= 0)
        {
            return -1;
        }
        int hit = m_Random.Next(0, total);
        for (int i = 0; i < weights.Count; i++)
        {
            if (weights[i] <= 0)
            {
                continue;
            }
            if (hit < weights[i])
            {
                return i;
            }
            hit -= weights[i];
        }
        return -1;
    }

    /// 乱序：每种排列等可能
    public static void Shuffle<T>(IList<T> list)
    {
        // Walks from the last index down and swaps each slot with a random slot at or below it. j
        // is drawn from [0, i], so an element can stay in place.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = m_Random.Next(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
