/*
 * Registration sources where 未知 takes 0, so the default value maps to it.
 */
namespace tordeno.Model
{
    /// <summary>
    /// 帳號給方式
    /// </summary>
    public enum euser_register_type
    {
        未知 = 0,
        Email = 1,
        QQ = 2,
        Wechat = 3,
    }
}
