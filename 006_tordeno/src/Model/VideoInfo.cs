/*
 * A bindable list entry for a recorded video file. Name and IsChecked raise change notifications
 * so the list updates, while changes to the other properties notify nothing.
 */
using System;
using System.IO;

namespace tordeno.Model
{
    /// <summary>
    /// 视频列表项
    /// </summary>
    public class VideoInfo : ModelBase
    {
        private string name;
        private bool isChecked;

        /// <summary>
        /// 文件名(含扩展名)
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // Equal values return early, so assigning the same name again raises no
                // PropertyChanged.
                if (name == value)
                {
                    return;
                }
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// 完整路径
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 扩展名(带点)
        /// </summary>
        public string Extension
        {
            // Computed from FullName on each read, so it follows FullName without any
            // notification. A path with no extension gives the empty string, and a null FullName
            // gives null.
            get { return Path.GetExtension(FullName); }
        }

        /// <summary>
        /// 时长
        /// </summary>
        public string Time { get; set; }

        /// <summary>
        /// 录制时间
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 大小(字节)
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 是否勾选
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
