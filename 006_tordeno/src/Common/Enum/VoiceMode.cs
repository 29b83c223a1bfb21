namespace tordeno.Common.Enum
{
    /// <summary>
    /// 声音模式
    /// </summary>
    public enum VoiceMode
    {
        /// <summary>
        /// 麦克风和系统声音
        /// </summary>
        MicrophoneAndSystemVoice = 1,

        /// <summary>
        /// 仅麦克风
        /// </summary>
        OnlyMicrophone = 2,

        /// <summary>
        /// 仅系统声音
        /// </summary>
        OnlySystemVoice = 3,

        /// <summary>
        /// 不要声音
        /// </summary>
        Nothing = 4
    }

}
