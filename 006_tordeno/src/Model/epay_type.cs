namespace tordeno.Model
{
    /// <summary>
    /// 付款类别
    /// </summary>
    public enum epay_type
    {
        /// <summary>
        /// Values start at 1, so zero is not a valid payment type.
        /// </summary>
        Wechat = 1,
        Alipay = 2
    }
}
