/*
 * A Binding whose Source is fixed to Properties.Rs.Instance, so markup supplies only the path into
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace tordeno.Common.Bindings
{
    public class SourceLanguageBinding : Binding
    {
        public SourceLanguageBinding() : this(null)
        {
        }

        public SourceLanguageBinding(string path) : base(path)
        {
            Source = Properties.Rs.Instance;
        }
    }
}
