// Stand-in for M2Mqtt's MqttMsgPublishEventArgs (library not served): a message received on a
// subscribed topic.
namespace uPLibrary.Networking.M2Mqtt.Messages
{
    using System;

    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message)
        {
            Topic = topic;
            Message = message;
        }

        /// <summary>
        /// Topic the message was published on.
        /// </summary>
        public string Topic { get; }

        /// <summary>
        /// Payload as sent.
        /// </summary>
        public byte[] Message { get; }
    }
}
