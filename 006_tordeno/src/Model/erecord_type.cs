namespace tordeno.Model
{
    /// <summary>
    /// 录制类型
    /// </summary>
    public enum erecord_type
    {
        /// <summary>
        /// 全屏
        /// </summary>
        全屏 = 1,

        /// <summary>
        /// 自定義區域
        /// </summary>
        自定义区域 = 2,

        /// <summary>
        /// 攝像頭
        /// </summary>
        摄像头 = 3,

        /// <summary>
        /// 兩路視頻
        /// </summary>
        分屏录制 = 4

    }
}
