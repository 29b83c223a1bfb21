namespace tordeno.Model
{
    /// <summary>
    /// 文字水印(表watermark_text)
    /// </summary>
    public class watermark_text : ModelBase
    {
        public int id { get; set; }

        /// <summary>
        /// 水印文字
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// 是否选中，最多选中一行
        /// </summary>
        public bool selected { get; set; }
    }
}
