namespace tordeno.Model
{
    /// <summary>
    /// 列表选项：id/名称(下拉框、录制模式、声音模式、推流平台)
    /// </summary>
    public class IdName
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 图标字符
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 是否可选
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// 推流平台：是否本地推流
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// 推流平台：帮助页id
        /// </summary>
        public int HelpId { get; set; }

        /// <summary>
        /// 推流平台：推流密钥
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 推流平台：推流地址
        /// </summary>
        public string Url { get; set; }
    }
}
