/*
 * Recording kinds numbered 1 to 3, so default zero matches no member.
 */
namespace tordeno.Model
{
    /// <summary>
    /// 錄屏類別
    /// </summary>
    public enum erecording_screen_type
    {
        录像 = 1,
        推流 = 2,
        文件推流 = 3
    }
}
