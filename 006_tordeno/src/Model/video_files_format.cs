namespace tordeno.Model
{
    /// <summary>
    /// 输出视频格式(表video_files_format)
    /// </summary>
    public class video_files_format : ModelBase
    {
        public int id { get; set; }

        /// <summary>
        /// 格式名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 扩展名，带点，如.mp4
        /// </summary>
        public string suffix { get; set; }
    }
}
