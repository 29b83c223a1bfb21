/*
 * A Binding whose source is the nearest Window ancestor of the target element, so markup only
 * needs to give the path.
 */
using System.Windows;
using System.Windows.Data;

namespace tordeno.Common.Bindings
{
    public class RelativeWindowViewBinding : Binding
    {
        public RelativeWindowViewBinding() : this(null)
        {
        }

        public RelativeWindowViewBinding(string path) : base(path)
        {
            RelativeSource = new RelativeSource
            {
                Mode = RelativeSourceMode.FindAncestor,
                AncestorType = typeof(Window)
            };
        }
    }
}
