using System;

namespace tordeno.Model
{
    /// <summary>
    /// 登陆信息(读自配置)
    /// </summary>
    public class LoginInfo
    {
        /// <summary>
        /// 用户id：用户信息中绑定的用户id，没有用户信息时为0
        /// </summary>
        public int userId
        {
            get { return user_info == null ? 0 : user_info.BindingUserId; }
        }

        public string username { get; set; }

        public string password { get; set; }

        /// <summary>
        /// 显示的用户名
        /// </summary>
        public string user_title { get; set; }

        /// <summary>
        /// 文件保存位置
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// 语言，如zh-CN
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime login_time { get; set; }

        /// <summary>
        /// 是否已登录
        /// </summary>
        public bool islogin { get; set; }

        /// <summary>
        /// 用户信息
        /// </summary>
        public user user_info { get; set; }
    }
}
