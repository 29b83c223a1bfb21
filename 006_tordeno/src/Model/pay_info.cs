namespace tordeno.Model
{
    /// <summary>
    /// 支付信息(服务器返回的订单，支付页显示)
    /// </summary>
    public class pay_info
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string orderNo { get; set; }

        /// <summary>
        /// 会员期限
        /// </summary>
        public string period { get; set; }

        /// <summary>
        /// 应付金额(元)
        /// </summary>
        public decimal money { get; set; }

        /// <summary>
        /// 付款类别，见epay_type
        /// </summary>
        public int payType { get; set; }

        /// <summary>
        /// 支付二维码图片地址
        /// </summary>
        public string codeUrl { get; set; }
    }
}
