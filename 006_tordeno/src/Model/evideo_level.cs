namespace tordeno.Model
{
    /// <summary>
    /// 視頻等級
    /// </summary>
    public enum evideo_level
    {
        /// <summary>
        /// The numbers ascend with quality, from 1 for lowest to 3 for highest.
        /// </summary>
        低 = 1,
        正常 = 2,
        高 = 3
    }
}
