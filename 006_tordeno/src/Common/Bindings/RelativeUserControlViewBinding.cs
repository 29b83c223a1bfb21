/*
 * A Binding whose source is the nearest UserControl ancestor of the target element, so markup
 * supplies only the path.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace tordeno.Common.Bindings
{
    public class RelativeUserControlViewBinding : Binding
    {
        /// <summary>
        /// A null path binds to the ancestor control itself.
        /// </summary>
        public RelativeUserControlViewBinding() : this(null)
        {
        }

        public RelativeUserControlViewBinding(string path) : base(path)
        {
            RelativeSource = new RelativeSource
            {
                Mode = RelativeSourceMode.FindAncestor,
                AncestorType = typeof(UserControl)
            };
        }
    }
}
