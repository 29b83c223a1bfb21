/*
 * Manages the list of watermark images stored in the watermark_image table, letting the user add
 * image files, delete entries, open a file's location and mark one image as selected. The
 * constructor loads the table into WatermarkInfos, and each handler changes both that list and the
 * table, then assigns a fresh list copy so bindings see a new value. On close, CloseView reports
 * through CloseAction whether any entry is checked.
 */
namespace tordeno.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Common.Enum;
    using GarbeRel;
    using Microsoft.Win32;
    using Model;
    using ViewModel;
    using tordeno.Common;
    using tordeno.Controls;

    /// <summary>
    /// ImageWatermarkControl
    /// </summary>
    public partial class ImageWatermarkControl : MyUserControl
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
                typeof(ImageWatermarkControl));

        public List<WatermarkInfo> WatermarkInfos
        {
            get => (List<WatermarkInfo>)GetValue(WatermarkInfosProperty);
            set => SetValue(WatermarkInfosProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ImageWatermarkControl(Action<bool> closeAction, MainWindowViewModel viewModel) : base(null, viewModel)
        {
            // The base constructor receives null; this Action<bool> is kept in the class's own
            // field and invoked from CloseView with the selection flag.
            this.CloseAction = closeAction;
            this.InitializeComponent();
            this.DataContext = this;

            // Starting from an empty list means a failed or empty query still leaves
            // WatermarkInfos non-null, which CloseView and every handler rely on when they query
            // it.
            var newInfos = new List<WatermarkInfo>();

            var readList = TelvoVik.DataBase.GetDatas<watermark_image>("select * from watermark_image", GlobalManage.dbConnectString, GlobalManage.providerName);
            if (readList.Succeed && readList.Data != null)
            {
                // Name and Folder both hold the stored path; btnOpen_Click later finds an entry by
                // comparing Name with the button's Tag.
                newInfos = readList.Data.Select(e => new WatermarkInfo()
                {
                    Id = e.id,
                    IsChecked = e.selected,
                    Name = e.path,
                    Folder = e.path
                }).ToList();
            }

            this.WatermarkInfos = newInfos;
        }

        protected override void CloseView()
        {
            // True when at least one entry is checked; for example, three entries with none
            // checked give Count() = 0 and report false.
            var hasConfig = this.WatermarkInfos.Where(t => t.IsChecked)?.Count() > 0;
            CloseAction?.Invoke(hasConfig);
        }

        /// <summary>
        /// 选择按钮事件
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb == null || cb.Tag == null)
            {
                return;
            }

            // Checking one entry clears every other entry in memory, then the table is updated in
            // two steps: the clicked row is set to 1 and all other rows to 0. For rows 1, 2 and 3
            // with 2 selected, clicking 3 leaves only row 3 selected.
            if (cb.IsChecked.Value)
            {
                foreach (var info in this.WatermarkInfos.Where(t => t.Id != cb.Tag.ToInt()))
                {
                    info.IsChecked = false;
                }

                TelvoVik.DataBase.ExecuteSql(string.Format("update watermark_image set selected = 1 where id = '{0}'", cb.Tag.ToInt()), GlobalManage.dbConnectString, GlobalManage.providerName);
                TelvoVik.DataBase.ExecuteSql(string.Format("update watermark_image set selected = 0 where id != '{0}'", cb.Tag.ToInt()), GlobalManage.dbConnectString, GlobalManage.providerName);
            }
            else
            {
                // Unchecking clears only the clicked row, so no image remains selected.
                TelvoVik.DataBase.ExecuteSql(string.Format("update watermark_image set selected = 0 where id = '{0}'", cb.Tag.ToInt()), GlobalManage.dbConnectString, GlobalManage.providerName);
            }
        }

        /// <summary>
        /// 打开文件夹按钮事件
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null || btn.Tag == null)
            {
                return;
            }

            // The button's Tag carries the file path for its entry.
            var filePath = btn.Tag.ToString();
            FileM.GetFilePath(filePath);

            if (File.Exists(filePath))
            {
                // Explorer's /select switch opens the containing folder with the file highlighted.
                Process.Start("explorer.exe", "/select," + filePath);
            }
            else
            {
                // When the file is gone, the user is asked whether to remove the entry; a true
                // result from the Yes/No prompt leads to removal.
                var msgResult = Message.Show(Properties.Rs.GetValueByKey("Msg_FileNone"), Properties.Rs.GetValueByKey("Msg_Title_Info"), MessageButton.YesNo);
                if (msgResult)
                {
                    var infos = this.WatermarkInfos;
                    // The entry is matched by Name, which holds the path, rather than by Id.
                    var rmInfo = infos.Where(t => t.Name == btn.Tag.ToString("")).FirstOrDefault();
                    if (rmInfo != null)
                    {
                        infos.Remove(rmInfo);

                        TelvoVik.DataBase.ExecuteSql(string.Format("delete from watermark_image where id = '{0}'", rmInfo.Id), GlobalManage.dbConnectString, GlobalManage.providerName);
                    }
                    // A new list instance is assigned because setting the same reference would not
                    // change the dependency property value, and bindings would not refresh.
                    this.WatermarkInfos = new List<WatermarkInfo>(infos);
                }
            }
        }

        /// <summary>
        /// 删除按钮事件
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null || btn.Tag == null)
            {
                return;
            }

            var infos = this.WatermarkInfos;
            // The Tag is converted to an integer and compared with each entry's Id.
            var rmInfo = infos.Where(t => t.Id == btn.Tag.ToInt()).FirstOrDefault();
            if (rmInfo != null)
            {
                infos.Remove(rmInfo);

                TelvoVik.DataBase.ExecuteSql(string.Format("delete from watermark_image where id = '{0}'", rmInfo.Id), GlobalManage.dbConnectString, GlobalManage.providerName);
            }
            this.WatermarkInfos = new List<WatermarkInfo>(infos);
        }

        /// <summary>
        /// 添加按钮事件
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Multiselect lets several image files be added in one pass, each becoming its own
            // row.
            var ofd = new OpenFileDialog
            {
                Title = "选择文件",
                Filter = "图片文件(*.jpg,*.png,*.bmp)|*.jpg;*.png;*.bmp",
                Multiselect = true
            };
            // ShowDialog returns a nullable bool; cancelling or closing the dialog returns here
            // without touching the list.
            if (ofd.ShowDialog() != true)
            {
                return;
            }

            var infos = this.WatermarkInfos;
            foreach (var path in ofd.FileNames)
            {
                var dbModel = new watermark_image()
                {
                    path = path,
                    selected = false,
                };
                // The id returned by AddOrUpdate is written back so the in-memory entry can later
                // be matched for selection and deletion.
                dbModel.id = dbModel.AddOrUpdate(dbModel, "watermark_image");
                // The entry is shown only when IdIsEmpty reports false, so a row that did not get
                // an id never appears in the list.
                if (!dbModel.IdIsEmpty(dbModel))
                {
                    infos.Add(new WatermarkInfo()
                    {
                        Id = dbModel.id,
                        IsChecked = dbModel.selected,
                        Name = dbModel.path,
                        Folder = dbModel.path
                    });
                }
            }

            // One reassignment after the loop refreshes the view once for all added files.
            this.WatermarkInfos = new List<WatermarkInfo>(infos);
        }
    }
}
