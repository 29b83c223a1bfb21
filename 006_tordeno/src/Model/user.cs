using System;

namespace tordeno.Model
{
    /// <summary>
    /// 用户信息(服务器返回，本地存于配置user_info)
    /// </summary>
    public class user
    {
        /// <summary>
        /// 注册类型，见euser_register_type
        /// </summary>
        public int RegisterType { get; set; }

        /// <summary>
        /// 是否会员
        /// </summary>
        public bool IsVip { get; set; }

        /// <summary>
        /// 会员开始时间
        /// </summary>
        public DateTime VipStartDate { get; set; }

        /// <summary>
        /// 会员结束时间
        /// </summary>
        public DateTime VipEndDate { get; set; }

        /// <summary>
        /// 第三方登录(QQ/微信)的openId
        /// </summary>
        public string OpenId { get; set; }

        /// <summary>
        /// 绑定的用户id
        /// </summary>
        public int BindingUserId { get; set; }

        /// <summary>
        /// 显示的用户名
        /// </summary>
        public string Title { get; set; }
    }
}
