/*
 * Provides a WPF time picker made of hour, minute and second text boxes with up and down buttons.
 * Hour, Minute and Second start at five minutes after construction, and Time is rebuilt from them
 * with today's date on load and whenever a text box loses focus. Focus tracking records which box
 * the mouse wheel, arrow keys, digit keys and repeating buttons act on. Each edit wraps the value
 * within 0–23 or 0–59 and writes it back as two digits. The button repeat runs on
 * System.Timers.Timer callbacks, so those edits are marshalled back to the UI thread through the
 * Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;

namespace tordeno.UserControls
{
    /// <summary>
    /// CustomTime.xaml 的交互逻辑
    /// </summary>
    public partial class CustomTime : UserControl
    {
        #region ----- 依赖属性 -----
        /// <summary>
        /// 时
        /// </summary>
        public static readonly DependencyProperty HourProperty =
                DependencyProperty.Register("Hour", typeof(int), typeof(CustomTime), new PropertyMetadata(DateTime.Now.AddMinutes(5).Hour));

        /// <summary>
        /// 分
        /// </summary>
        public static readonly DependencyProperty MinuteProperty =
                DependencyProperty.Register("Minute", typeof(int), typeof(CustomTime), new PropertyMetadata(DateTime.Now.AddMinutes(5).Minute));

        /// <summary>
        /// 秒
        /// </summary>
        public static readonly DependencyProperty SecondProperty =
                DependencyProperty.Register("Second", typeof(int), typeof(CustomTime), new PropertyMetadata(DateTime.Now.AddMinutes(5).Second));

        /// <summary>
        /// 是否显示数值加减按钮
        /// </summary>
        public static readonly DependencyProperty NumIncreaseVisibleProperty =
                DependencyProperty.Register("NumIncreaseVisible", typeof(Visibility), typeof(CustomTime), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 时间(时间的DateTime默认为当天)
        /// </summary>
        public static readonly DependencyProperty TimeProperty =
                    DependencyProperty.Register("Time", typeof(DateTime), typeof(CustomTime), new PropertyMetadata(DateTime.Now));

        #endregion

        #region ----- .net 属性 -----
        /// <summary>
        /// 时
        /// </summary>
        public int Hour
        {
            get { return (int)GetValue(HourProperty); }
            set { SetValue(HourProperty, value); }
        }

        /// <summary>
        /// 分
        /// </summary>
        public int Minute
        {
            get { return (int)GetValue(MinuteProperty); }
            set { SetValue(MinuteProperty, value); }
        }

        /// <summary>
        /// 秒
        /// </summary>
        public int Second
        {
            get { return (int)GetValue(SecondProperty); }
            set { SetValue(SecondProperty, value); }
        }

        /// <summary>
        /// 是否显示数值加减按钮
        /// </summary>
        public Visibility NumIncreaseVisible
        {
            get { return (Visibility)GetValue(NumIncreaseVisibleProperty); }
            set { SetValue(NumIncreaseVisibleProperty, value); }
        }

        /// <summary>
        /// 时间(时间的DateTime默认为当天)
        /// </summary>
        public DateTime Time
        {
            // Time holds the current date plus the chosen time of day, and RefreshTime is the only
            // place in this class that sets it.
            get { return (DateTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }
        #endregion

        #region ----- 私有属性 -----
        /// <summary>
        /// 当前MouseWheel控制的文本框
        /// </summary>
        private TextBox currentTextBox;
        /// <summary>
        /// 加减按钮的计时器已创建(再次加载时不再重复创建)
        /// </summary>
        private bool repeatersAdded;
        #endregion

        #region ----- 构造函数 -----
        /// <summary>
        /// 构造函数
        /// </summary>
        public CustomTime()
        {
            this.InitializeComponent();
            // 默认为创建时的五分钟后(三部分取自同一时刻)
            DateTime start = DateTime.Now.AddMinutes(5);
            this.Hour = start.Hour;
            this.Minute = start.Minute;
            this.Second = start.Second;
            // Making the control its own DataContext lets bindings inside it refer to Hour,
            // Minute, Second, Time and NumIncreaseVisible by name.
            this.DataContext = this;
            // Loaded can fire more than once, for example when the control is added to the visual
            // tree again, so the handler guards the button wiring with repeatersAdded.
            this.Loaded +=CustomTime_Loaded;
        }
        #endregion

        #region ----- 事件处理 -----
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomTime_Loaded(object sender, RoutedEventArgs e)
        {
            // Time is refreshed on every load, even when the buttons are already wired, so it
            // takes the current date each time.
            RefreshTime();//刷新时间
            if (repeatersAdded)
            {
                return;
            }
            // This is set before the wiring so later Loaded events skip Repeater. Otherwise each
            // load would attach another timer and another pair of mouse handlers to each button,
            // and each press would apply several steps.
            repeatersAdded = true;
            //向上按钮
            Repeater(this.PART_UP, (t, num, reset) =>
            {
                //重置timer周期
                if (reset && t.Interval == 500)
                {
                    // The first tick comes after the initial 500 ms hold delay and switches the
                    // timer to 50 ms, so holding the button repeats quickly. The mouse-up handler
                    // in Repeater puts 500 back.
                    t.Interval = 50;
                }
                //加1
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // This body runs on the UI thread through Dispatcher.Invoke because Elapsed
                    // fires on a thread-pool thread. When no box has been chosen yet, focusing the
                    // seconds box lets TextBox_GotFocus set currentTextBox to it.
                    if (currentTextBox == null)
                    {
                        this.PART_TXTSECOND.Focus();
                    }
                    // Here num is +1. For example, hour 23 becomes 24 and wraps to 00.
                    if (currentTextBox.Name == "PART_TXTHOUR")
                    {
                        int a;
                        if (!int.TryParse(currentTextBox.Text, out a))
                        {
                            // Text that is not a number is left untouched, and the step is
                            // skipped.
                            return;
                        }
                        a += num;
                        if (a >= 24)
                        {
                            a = 0;
                        }
                        else if (a < 0)
                        {
                            a = 23;
                        }
                        currentTextBox.Text = a.ToString("00");
                    }
                    else if (currentTextBox.Name == "PART_TXTMINUTE" || currentTextBox.Name == "PART_TXTSECOND")
                    {
                        // Minutes and seconds share the 0–59 range, so 59 + 1 wraps to 00.
                        int a;
                        if (!int.TryParse(currentTextBox.Text, out a))
                        {
                            return;
                        }
                        a += num;
                        if (a >= 60)
                        {
                            a = 0;
                        }
                        else if (a < 0)
                        {
                            a = 59;
                        }

                        currentTextBox.Text = a.ToString("00");
                    }
                }));
            }, 1);

            //向下按钮
            Repeater(this.PART_DOWN, (t, num, reset) =>
            {
                //重置timer周期
                if (reset && t.Interval == 500)
                {
                    // This handler uses the same timing switch as the up button. The only
                    // difference is that num is -1.
                    t.Interval = 50;
                }
                //减1
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (currentTextBox == null)
                    {
                        this.PART_TXTSECOND.Focus();
                    }
                    // This mirrors the up-button logic with num = -1. Hour 00 becomes -1 and wraps
                    // to 23, and minute or second 00 wraps to 59.
                    if (currentTextBox.Name == "PART_TXTHOUR")
                    {
                        int a;
                        if (!int.TryParse(currentTextBox.Text, out a))
                        {
                            return;
                        }
                        a += num;
                        if (a >= 24)
                        {
                            a = 0;
                        }
                        else if (a < 0)
                        {
                            a = 23;
                        }
                        currentTextBox.Text = a.ToString("00");
                    }
                    else if (currentTextBox.Name == "PART_TXTMINUTE" || currentTextBox.Name == "PART_TXTSECOND")
                    {
                        int a;
                        if (!int.TryParse(currentTextBox.Text, out a))
                        {
                            return;
                        }
                        a += num;
                        if (a >= 60)
                        {
                            a = 0;
                        }
                        else if (a < 0)
                        {
                            a = 59;
                        }

                        currentTextBox.Text = a.ToString("00");
                    }
                }));
            }, -1);
        }

        /// <summary>
        /// 文本框拿到焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only TextBox senders are recorded. Nothing here clears currentTextBox, so it stays
            // on the last focused box.
            TextBox txt= sender as TextBox;
            if (txt != null)
            {
                currentTextBox = txt;
            }
        }

        /// <summary>
        /// 文本框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int num;
            // The current box is reformatted, for example "7" becomes "07". Text that does not
            // parse is left as it is, and Time is not refreshed.
            if (!int.TryParse(currentTextBox.Text, out num))
            {
                return;
            }
            currentTextBox.Text = num.ToString("00");
            //刷新最终时间
            RefreshTime();
        }

        /// <summary>
        /// MouseWheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            //正负1
            int num = 0;
            // Any positive Delta, whatever its size, is one step up. Zero or a negative Delta is
            // one step down.
            if (e.Delta > 0)
            {
                num = 1;
            }
            else
            {
                num = -1;
            }
            //调用刷新
            Refresh(num);
        }

        /// <summary>
        /// 键盘监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            //UP
            if (e.Key == Key.Up)
            {
                // Up and Down step the current box by one, with the same wrapping as the buttons.
                Refresh(1);
            }
            //DOWN
            if (e.Key == Key.Down)
            {
                Refresh(-1);
            }

            //Left
            if (e.Key == Key.Left)
            {
                // Left and Right move keyboard focus to the previous or next element. If that
                // element is another of the boxes, its GotFocus updates currentTextBox.
                TraversalRequest focusDirection = new TraversalRequest(FocusNavigationDirection.Previous);
                currentTextBox.MoveFocus(focusDirection);
            }

            //Right
            if (e.Key == Key.Right)
            {
                TraversalRequest focusDirection = new TraversalRequest(FocusNavigationDirection.Next);
                currentTextBox.MoveFocus(focusDirection);
            }

            //数字键0-9
            if (e.Key >= Key.D0 && e.Key <= Key.D9)
            {
                // The Key values D0 to D9 are consecutive, so the subtraction gives the digit 0–9.
                // NumPad0 to NumPad9 below work the same way.
                this.Calculate(e.Key - Key.D0);
            }

            //小键盘按键0-9
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                this.Calculate(e.Key - Key.NumPad0);
            }
        }
        #endregion

        #region ----- 公共方法 -----
        /// <summary>
        /// 按住按键自动计时器
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="callBack">执行加法的方法</param>
        /// <param name="num"></param>
        /// <param name="interval">间隔毫秒数</param>
        public void Repeater(Button btn, Action<Timer, int, bool> callBack, int num, int interval = 500)
        {
            //计时器
            Timer timer = new Timer
            {
                Interval = interval
            };
            //按住的时候
            timer.Elapsed += (sender, e) =>
            {
                // The timer is only started on mouse-down and stopped on mouse-up, so ticks happen
                // only while the button is held. Each tick passes reset = true.
                if (callBack != null)
                {
                    callBack(timer, num, true);
                }
            };
            //点击的时候
            btn.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // The press itself applies one step at once with reset = false, so a short click
                // changes the value exactly once before the first tick, which would come after
                // interval ms.
                if (callBack != null)
                {
                    callBack(timer, num, false);
                }
                timer.Start();
            };
            //鼠标松手时
            btn.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                // Restoring 500 ms makes the next press wait again before it auto-repeats. The
                // callbacks only shorten an interval that is exactly 500.
                timer.Interval = 500;
                timer.Stop();
            };
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="value"></param>
        private void Refresh(int value)
        {
            // Refresh is shared by the mouse wheel and the Up and Down keys. It does nothing until
            // a box has taken focus, or when the box text is not a number.
            if (currentTextBox == null)
            {
                return;
            }
            int num;
            if (!int.TryParse(currentTextBox.Text, out num))
            {
                return;
            }

            //计算新值
            num += value;
            //时
            if (currentTextBox.Name == "PART_TXTHOUR")
            {
                // This wraps by one step only: 23 + 1 gives 0, and 0 - 1 gives 23.
                if (num >= 24)
                {
                    num = 0;
                }
                else if (num < 0)
                {
                    num = 23;
                }
            }
            //分、秒
            else if (currentTextBox.Name == "PART_TXTMINUTE" || currentTextBox.Name == "PART_TXTSECOND")
            {
                // Minutes and seconds wrap the same way, so 59 + 1 gives 0 and 0 - 1 gives 59.
                if (num >= 60)
                {
                    num = 0;
                }
                else if (num < 0)
                {
                    num = 59;
                }
            }

            currentTextBox.Text = num.ToString("00");
        }

        /// <summary>
        /// 根据按键计算新值
        /// </summary>
        /// <param name="value"></param>
        private void Calculate(int value)
        {
            // A typed digit is shifted in from the right and only the last two digits are kept.
            // The method does nothing when no box is current or the text is not a number.
            if (currentTextBox == null)
            {
                return;
            }
            int num;
            if (!int.TryParse(currentTextBox.Text, out num))
            {
                return;
            }

            //计算新值
            num = (num * 10 + value) % 100;
            // For hours, "02" followed by 3 gives 23. "23" followed by 5 gives 235 % 100 = 35,
            // which is 24 or more, so only the new digit 5 remains.
            if (currentTextBox.Name == "PART_TXTHOUR")
            {
                if (num >= 24)
                {
                    num = num % 10;
                }
            }
           else if (currentTextBox.Name == "PART_TXTMINUTE" || currentTextBox.Name == "PART_TXTSECOND")
            {
                // Minutes and seconds follow the same rule. "45" followed by 7 gives 57, and "57"
                // followed by 8 gives 78, which is cut down to 8.
                if (num >= 60)
                {
                    num = num % 10;
                }
            }

            // The result is shown as two digits, for example 5 as "05".
            currentTextBox.Text = num.ToString("00");
        }
        #endregion

        #region  ---- 私有方法-----
        /// <summary>
        /// 根据HH.mm.ss更新Time依赖属性
        /// </summary>
        void RefreshTime()
        {
            // Today's date is combined with the Hour, Minute and Second properties. The DateTime
            // constructor throws if any of them is outside its range.
            DateTime now = DateTime.Now;
            this.Time = new DateTime(now.Year, now.Month, now.Day, this.Hour, this.Minute, this.Second);
        }
        #endregion

    }
}
