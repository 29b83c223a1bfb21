namespace tordeno.Model
{
    /// <summary>
    /// 本机信息
    /// </summary>
    public class device_info
    {
        /// <summary>
        /// 程序版本
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 第一块网卡的mac
        /// </summary>
        public string mac { get; set; }

        /// <summary>
        /// 所有网卡的mac，逗号分隔
        /// </summary>
        public string macs { get; set; }

        /// <summary>
        /// 处理器id
        /// </summary>
        public string cpu { get; set; }

        /// <summary>
        /// 所有处理器id，逗号分隔
        /// </summary>
        public string cpus { get; set; }

        /// <summary>
        /// 操作系统
        /// </summary>
        public string operatingSystem { get; set; }
    }
}
