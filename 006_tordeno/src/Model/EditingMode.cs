/*
 * Editing modes with implicit values from 0, so none is the default.
 */
using System.Windows;

namespace tordeno.Model
{
    public enum EditingMode
    {
        none,
        square,
        ellipse,
        line,
        arrow,
        ink,
        text,
        erase,
        delete
    };
}
