namespace tordeno.Common.Enum
{
    /// <summary>
    /// 录制模式
    /// </summary>
    public enum RecordMode
    {
        /// <summary>
        /// 全屏
        /// </summary>
        FullScreen = 1,

        /// <summary>
        /// 自定义
        /// </summary>
        Custom = 2,

        /// <summary>
        /// 摄像头
        /// </summary>
        Camera = 3,

        /// <summary>
        /// 分数屏
        /// </summary>
        Fractional = 4
    }
    
}
