/*
 * Manages the list of text watermarks stored in the watermark_text table, letting the user add the
 * text typed into WatermarkContent, delete entries and mark one text as selected. The constructor
 * loads the table into WatermarkInfos, and each handler changes both the list and the table, then
 * assigns a fresh list copy so bindings see a new value. On close, CloseView reports through
 * CloseAction whether any entry is checked.
 */
namespace tordeno.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Common.Enum;
    using GarbeRel;
    using Model;
    using ViewModel;
    using tordeno.Common;
    using tordeno.Controls;

    /// <summary>
    /// TextWatermarkControl
    /// </summary>
    public partial class TextWatermarkControl : MyUserControl
    {
        /// <summary>
        /// CloseAction
        /// </summary>
        public Action<bool> CloseAction;

        /// <summary>
        /// WatermarkInfos
        /// </summary>
        public static readonly DependencyProperty WatermarkInfosProperty =
            DependencyProperty.Register(
                nameof(WatermarkInfos),
                typeof(List<WatermarkInfo>),
                typeof(TextWatermarkControl));

        public List<WatermarkInfo> WatermarkInfos
        {
            get => (List<WatermarkInfo>)GetValue(WatermarkInfosProperty);
            set => SetValue(WatermarkInfosProperty, value);
        }

        /// <summary>
        /// WatermarkContent
        /// </summary>
        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register(
                nameof(WatermarkContent),
                typeof(string),
                typeof(TextWatermarkControl));

        public string WatermarkContent
        {
            get => (string)GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TextWatermarkControl(Action<bool> closeAction, MainWindowViewModel viewModel) : base(null, viewModel)
        {
            // The base constructor receives null; this Action<bool> is kept in the class's own
            // field and invoked from CloseView with the selection flag.
            this.CloseAction = closeAction;
            this.InitializeComponent();
            this.DataContext = this;

            // An empty list is used when the query fails or returns no data, so WatermarkInfos is
            // never null for the handlers and CloseView.
            var newInfos = new List<WatermarkInfo>();

            var readList = TelvoVik.DataBase.GetDatas<watermark_text>("select * from watermark_text", GlobalManage.dbConnectString, GlobalManage.providerName);
            if (readList.Succeed && readList.Data != null)
            {
                // Name and Folder both hold the watermark text.
                newInfos = readList.Data.Select(e => new WatermarkInfo()
                {
                    Id = e.id,
                    IsChecked = e.selected,
                    Name = e.text,
                    Folder = e.text
                }).ToList();
            }

            this.WatermarkInfos = newInfos;
        }

        protected override void CloseView()
        {
            // True when at least one entry is checked; an empty list or a list with nothing
            // checked reports false.
            var hasConfig = this.WatermarkInfos.Where(t => t.IsChecked)?.Count() > 0;
            CloseAction?.Invoke(hasConfig);
        }

        /// <summary>
        /// 选择按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox item) || item.Tag == null) return;
            // Checking an entry clears every other entry in memory, then sets the clicked row to 1
            // and all other rows to 0 in the table. For rows 4 and 7 with 4 selected, clicking 7
            // leaves only row 7 selected.
            if (item.IsChecked.Value)
            {
                foreach (var info in this.WatermarkInfos.Where(t => t.Id != item.Tag.ToInt()))
                {
                    info.IsChecked = false;
                }

                TelvoVik.DataBase.ExecuteSql(string.Format("update watermark_text set selected = 1 where id = '{0}'", item.Tag.ToInt()), GlobalManage.dbConnectString, GlobalManage.providerName);
                TelvoVik.DataBase.ExecuteSql(string.Format("update watermark_text set selected = 0 where id != '{0}'", item.Tag.ToInt()), GlobalManage.dbConnectString, GlobalManage.providerName);
            }
            else
            {
                // Unchecking clears only the clicked row, leaving no text selected.
                TelvoVik.DataBase.ExecuteSql(string.Format("update watermark_text set selected = 0 where id = '{0}'", item.Tag.ToInt()), GlobalManage.dbConnectString, GlobalManage.providerName);
            }
        }

        /// <summary>
        /// 删除按钮事件
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn) || btn.Tag == null) return;
            var infos = this.WatermarkInfos;
            // The button's Tag is converted to an integer and matched against each entry's Id.
            var rmInfo = infos.Where(t => t.Id == btn.Tag.ToInt()).FirstOrDefault();
            if (rmInfo != null)
            {
                infos.Remove(rmInfo);

                TelvoVik.DataBase.ExecuteSql(string.Format("delete from watermark_text where id = '{0}'", rmInfo.Id), GlobalManage.dbConnectString, GlobalManage.providerName);
            }
            // A new list instance is assigned because setting the same reference would not change
            // the dependency property value, and bindings would not refresh.
            this.WatermarkInfos = new List<WatermarkInfo>(infos);
        }

        /// <summary>
        /// 添加按钮事件
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Null or empty text adds nothing; whitespace-only text is still saved.
            if (string.IsNullOrEmpty(WatermarkContent)) return;

            var infos = this.WatermarkInfos;
            var dbModel = new watermark_text()
            {
                text = this.WatermarkContent,
                selected = false,
            };
            // The id returned by AddOrUpdate is stored so the new entry can later be matched for
            // selection and deletion.
            dbModel.id = dbModel.AddOrUpdate(dbModel, "watermark_text");
            // The entry is listed only when IdIsEmpty reports false, so a row that did not get an
            // id never appears.
            if (!dbModel.IdIsEmpty(dbModel))
            {
                // Unlike entries loaded in the constructor, Folder is left unset here and
                // IsChecked is always false.
                infos.Add(new WatermarkInfo()
                {
                    Id = dbModel.id,
                    IsChecked = false,
                    Name = dbModel.text
                });
            }

            // Reassigning a copy makes the bound list refresh and show the new entry.
            this.WatermarkInfos = new List<WatermarkInfo>(infos);
        }
    }
}
