/*
 * Shows payment details bound to PayInfo and waits for a payment-finished message over MQTT.
 * Constructing the control opens a new connection in the static mqttClient and subscribes to the
 * topic "payFinish_" plus the current user name. When a matching message arrives, its JSON is read
 * as an order. The user_info it carries replaces the one in GlobalManage.loginInfo and is saved to
 * config, and then a success message and CloseAction are posted to the UI dispatcher.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using tordeno.Common;
using tordeno.Controls;
using tordeno.Model;
using tordeno.ViewModel;

namespace tordeno.UserControls
{
    /// <summary>
    /// 扫码支付或在线卡充值
    /// </summary>
    public partial class PayControl : MyUserControl
    {
        public static readonly DependencyProperty PayInfoProperty = DependencyProperty.Register("PayInfo", typeof(pay_info), typeof(PayControl));
       

        public PayControl(Action closeAction, MainWindowViewModel viewModel)
            :base(closeAction,viewModel)
        {
            CloseAction = closeAction;
            InitializeComponent();
            InitializeData();
            this.DataContext = this;
           
        }

        public pay_info PayInfo
        {
            get { return (pay_info)GetValue(PayInfoProperty); }
            set 
            {
                this.SetValue(PayInfoProperty, value);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help page formed by helpServerUrl with "4" appended.
            System.Diagnostics.Process.Start(GlobalManage.helpServerUrl + "4");
        }

        /// <summary>
        /// Static, so one client is shared by every PayControl, and each construction replaces it
        /// with a new connection.
        /// </summary>
        private static uPLibrary.Networking.M2Mqtt.MqttClient mqttClient = null;

        private void InitializeData()
        {
            mqttClient = new MqttClient(GlobalManage.mqttServer, GlobalManage.mqttServerPort, false, null);
            mqttClient.MqttMsgPublishReceived += MqttClient_MqttMsgPublishReceived;
            mqttClient.Connect(GlobalManage.mqttClientId);
            string topic = "payFinish_" + GlobalManage.GetUserName();
            // Subscribes at QoS level 0, at-most-once delivery.
            mqttClient.Subscribe(new string[] { topic }, new byte[] { 0 });
        }

        private void MqttClient_MqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
        {

            string topic = "payFinish_" + GlobalManage.GetUserName();
            // The topic is rebuilt from the current user name, so a message on any other topic is
            // ignored.
            if (e.Topic != topic) return;

            if (e.Message == null || e.Message.Length == 0) return;
            var result = System.Text.Encoding.UTF8.GetString(e.Message);

            if (!string.IsNullOrEmpty(result))
            {
                order data = Newtonsoft.Json.JsonConvert.DeserializeObject<order>(result);

                if (data != null) 
                {
                    GlobalManage.loginInfo.user_info = data.user_info;
                    // Stores the serialized user_info, or "{}" when the order carries none, and
                    // passes the existing config entry named user_info, which is null if there is
                    // no such entry.
                    config.SetValue("user_info", GlobalManage.loginInfo.user_info != null ?
                            Newtonsoft.Json.JsonConvert.SerializeObject(GlobalManage.loginInfo.user_info) : "{}", GlobalManage.configs.Where(c=>c.name == "user_info").FirstOrDefault());
                    // The MQTT event is not raised by the UI, so a worker installs a dispatcher
                    // context and posts to it; Post returns at once, and the message and
                    // CloseAction run later on the UI thread.
                    ThreadPool.QueueUserWorkItem((a) =>
                    {
                        SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(System.Windows.Application.Current.Dispatcher));
                        SynchronizationContext.Current.Post(pl =>
                        {
                            Message.Show(Properties.Rs.GetValueByKey("Msg_PaySuccess"),false);
                            if (CloseAction != null) CloseAction();
                        }, null);
                    });
                    
                }
            }
        }
    }
}
