/*
 * A bindable watermark list entry whose IsChecked raises change notifications, while Id, Name and
 * Folder are plain properties.
 */
namespace tordeno.Model
{
    /// <summary>
    /// 水印列表项(图片或文字)
    /// </summary>
    public class WatermarkInfo : ModelBase
    {
        private bool isChecked;

        public int Id { get; set; }

        /// <summary>
        /// 是否选中；选中一项时其余项取消，勾选框随之刷新
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Setting the current value again returns without raising PropertyChanged, so
                // bound checkboxes are not refreshed needlessly.
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// 显示名称：图片路径或水印文字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 打开按钮用的路径
        /// </summary>
        public string Folder { get; set; }
    }
}
