namespace tordeno.Model
{
    /// <summary>
    /// 录制的视频文件(表video_files)
    /// </summary>
    public class video_files : ModelBase
    {
        public int id { get; set; }

        /// <summary>
        /// 文件名(含扩展名，不含目录)
        /// </summary>
        public string filename { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public string time_length { get; set; }

        /// <summary>
        /// 录制开始时间
        /// </summary>
        public string date { get; set; }

        /// <summary>
        /// 大小(字节)
        /// </summary>
        public long size { get; set; }

        /// <summary>
        /// 大小文字
        /// </summary>
        public string size_str { get; set; }
    }
}
