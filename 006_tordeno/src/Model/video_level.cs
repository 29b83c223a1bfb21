namespace tordeno.Model
{
    /// <summary>
    /// 画面质量(表video_level)，id同evideo_level
    /// </summary>
    public class video_level : ModelBase
    {
        public int id { get; set; }

        /// <summary>
        /// 质量名称
        /// </summary>
        public string title { get; set; }
    }
}
