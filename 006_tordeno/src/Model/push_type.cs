namespace tordeno.Model
{
    /// <summary>
    /// 推流位置
    /// </summary>
    public enum push_type
    {
        /// <summary>
        /// Values start at 1, so a default of zero matches no target.
        /// </summary>
        本地 = 1,
        直播平台 = 2,
    }
}
