namespace tordeno.Model
{
    /// <summary>
    /// 下载包(服务器/getPackage)
    /// </summary>
    public class package
    {
        /// <summary>
        /// 下载地址
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 文件md5
        /// </summary>
        public string md5 { get; set; }
    }
}
