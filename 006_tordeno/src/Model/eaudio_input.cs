/*
 * Audio source choices numbered 1 to 4, so default zero is undefined.
 */
namespace tordeno.Model
{
    /// <summary>
    /// 音頻來源
    /// </summary>
    public enum eaudio_input
    {
        麦克风和系统声音 = 1,
        仅麦克风 = 2,
        仅系统声音 = 3,
        无 = 4
    }
}
