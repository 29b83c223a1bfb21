/*
 * Defines login methods as enum members with explicit integer values 1 to 3.
 */
namespace tordeno.Model
{
    /// <summary>
    /// 登陆方式
    /// </summary>
    public enum elogin_type
    {
        账号密码 = 1,
        微信 = 2,
        qq= 3,
    }
}
