/*
 * Report categories with explicit values 1 to 8, so reordering the members keeps their numbers
 * unchanged.
 */
namespace tordeno.Model
{
    /// <summary>
    /// 回報種類
    /// </summary>
    public enum ereport_log_type
    {
        录屏错误 = 1,
        录屏 = 2,
        文件推流 = 3,
        录屏推流 = 4,
        打开程序 = 5,
        关闭程序 = 6,
        登录账户 = 7,
        程序报错 = 8
    }
}
