namespace tordeno.Model
{
    /// <summary>
    /// 图片水印(表watermark_image)
    /// </summary>
    public class watermark_image : ModelBase
    {
        public int id { get; set; }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string path { get; set; }

        /// <summary>
        /// 是否选中，最多选中一行
        /// </summary>
        public bool selected { get; set; }
    }
}
