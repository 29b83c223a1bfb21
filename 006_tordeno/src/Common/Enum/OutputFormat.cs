/*
 * Output formats numbered from 1, so default zero matches no member.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace tordeno.Common.Enum
{
    public enum OutputFormat
    {
        MP4 = 1,
        AVI = 2,
    }
}
