/// <summary>
/// 按权重抽奖
/// </summary>
public static class LuckyDraw
{
    /// <summary>
    /// Set by Start and read by DrawOne, so Start must run first. Ids and weights pair up by index.
    /// </summary>
    private static int[] drawIds;
    private static int[] drawPercent;

    public static void Start(int[] ids, int[] percent)
    {
        drawIds = ids;
        drawPercent = percent;
    }

    public static int DrawOne()
    {
        int total = 0;
        for (int i = 0; i < drawPercent.Length; i++)
        {
            total += drawPercent[i];
        }
        // With weights 10 and 30 and n = 25, subtracting gives 15 and then −15, so the second id
        // is returned.
        int n = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < drawPercent.Length; i++)
        {
            n -= drawPercent[i];
            if (n < 0)
            {
                return drawIds[i];
            }
        }
        return drawIds[drawIds.Length - 1];
    }
}
