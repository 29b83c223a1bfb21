namespace tordeno.Model
{
    /// <summary>
    /// 推流平台(表push_streams，服务器/getPushStreamPlatform)
    /// </summary>
    public class push_streams : ModelBase
    {
        public int id { get; set; }

        /// <summary>
        /// 平台名称
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 是否本地推流(本机nginx)
        /// </summary>
        public bool isLocal { get; set; }

        /// <summary>
        /// 帮助页id，大于0时可打开帮助
        /// </summary>
        public int helpId { get; set; }

        /// <summary>
        /// 推流密钥
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// 推流地址
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 更新时间，与服务器的不同时保存
        /// </summary>
        public string updateDate { get; set; }
    }
}
