namespace tordeno.Model
{
    /// <summary>
    /// 新版本(服务器/getNewVersiong)
    /// </summary>
    public class new_version
    {
        /// <summary>
        /// 安装包下载地址，没有新版本时为空
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 安装包md5
        /// </summary>
        public string md5 { get; set; }

        /// <summary>
        /// 更新说明
        /// </summary>
        public string descript { get; set; }
    }
}
