namespace tordeno.Model
{
    /// <summary>
    /// 订单(支付完成时经Mqtt收到)
    /// </summary>
    public class order
    {
        /// <summary>
        /// 支付后的用户信息
        /// </summary>
        public user user_info { get; set; }
    }
}
