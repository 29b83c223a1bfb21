/*
 * Button sets with implicit values 0 to 2, which follow declaration order.
 */
namespace tordeno.Common.Enum
{
    public enum MessageButton
    {
        OkCancel,
        YesNo,
        Ok,
    }
}
