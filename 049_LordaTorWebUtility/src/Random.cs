namespace LordaTor.WebUtility
{
    /// <summary>
    /// 伪随机数（同 <see cref="LordaTor.Random"/>）
    /// </summary>
    public class Random
    {
        /// <summary>
        /// 返回 minValue（含）到 maxValue（不含）之间的随机整数
        /// </summary>
        public static int Next(int minValue, int maxValue)
        {
            return LordaTor.Random.Next(minValue, maxValue);
        }
    }
}
