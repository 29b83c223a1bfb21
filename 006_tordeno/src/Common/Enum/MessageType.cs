/*
 * Message kinds with implicit values 0 to 2, so Information is the default.
 */
using System;

namespace tordeno.Common.Enum
{
    public enum MessageType
    {
        Information,
        Success,
        Error
    }
}
