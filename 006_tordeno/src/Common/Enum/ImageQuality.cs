/*
 * Two image quality levels numbered from 1, so default zero matches neither.
 */
using System;

namespace tordeno.Common.Enum
{
    public enum ImageQuality
    {
        原画 = 1,
        高清 = 2,
    }
}
