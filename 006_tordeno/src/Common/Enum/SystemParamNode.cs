using System;

namespace tordeno.Common.Enum
{
    /// <summary>
    /// Key names for stored settings. Renaming a member can orphan values saved before.
    /// </summary>
    public enum SystemParamNode
    {
        Language, // 语言
        Folder, // 录屏目录
        IsExit, // 退出时不提示
        IsPrompt, // 开始前倒计时
        RecordMode, // 录制模式
        VoiceMode,//声音模式
    }
}
