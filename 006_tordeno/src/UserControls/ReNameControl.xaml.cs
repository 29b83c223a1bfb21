/*
 * Asks for a name after recording and reports the outcome through a callback: the edited name on
 * confirm and an empty string on cancel. The base gets no close action, so closing is up to
 * whoever supplies the callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using tordeno.Common;
using tordeno.Controls;
using tordeno.ViewModel;

namespace tordeno.UserControls
{
    /// <summary>
    /// 录制结束后重命名
    /// </summary>
    public partial class ReNameControl : MyUserControl
    {
        public static readonly DependencyProperty CustomNameProperty = DependencyProperty.Register("CustomName", typeof(string), typeof(ReNameControl));

        private Action<string> EditAction;  //编辑后输入新名回调

        public string CustomName
        {
            get { return (string)GetValue(CustomNameProperty); }
            set { SetValue(CustomNameProperty, value); }
        }

        public ReNameControl(Action<string> editAction, MainWindowViewModel viewModel,string name)
            :base(null,viewModel)
        {
            InitializeComponent();
            this.DataContext = this;
            this.EditAction = editAction;
            // Focus is set on Loaded because the button cannot take focus before the control is in
            // the visual tree.
            this.Loaded += ReNameControl_Loaded;
            this.CustomName = name;
            
        }

        private void ReNameControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnEdit.Focus();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (this.EditAction != null)
                this.EditAction(this.CustomName);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // An empty string is the cancel signal, so a caller cannot tell a cancel from a
            // confirmed empty name.
            if (this.EditAction != null)
                this.EditAction(string.Empty);
        }
    }
}
