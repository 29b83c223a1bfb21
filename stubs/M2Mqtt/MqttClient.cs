// Stand-in for M2Mqtt's MqttClient (library not served): a small MQTT 3.1.1 client over TCP
// (or TLS when secure). It connects with a clean session, subscribes, receives PUBLISH at QoS 0
// and 1 (answering QoS 1 with PUBACK) and keeps the connection alive with PINGREQ.
namespace uPLibrary.Networking.M2Mqtt
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using uPLibrary.Networking.M2Mqtt.Messages;

    public class MqttClient
    {
        public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

        /// <summary>
        /// Raised on the client's receive thread for every PUBLISH from the broker.
        /// </summary>
        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        private const byte CONNECT = 0x10, CONNACK = 0x20, PUBLISH = 0x30, PUBACK = 0x40,
            SUBSCRIBE = 0x82, SUBACK = 0x90, PINGREQ = 0xC0, PINGRESP = 0xD0;
        private const ushort KeepAliveSeconds = 60;
        private const int TimeoutMilliseconds = 30000;

        private readonly string brokerHostName;
        private readonly int brokerPort;
        private readonly bool secure;
        private readonly X509Certificate caCert;
        private readonly object writeLock = new object();
        private readonly Dictionary<ushort, ManualResetEvent> pendingAcks = new Dictionary<ushort, ManualResetEvent>();
        private TcpClient tcpClient;
        private Stream stream;
        private Timer keepAliveTimer;
        private DateTime lastSent;
        private int lastPacketId;

        public MqttClient(string brokerHostName, int brokerPort, bool secure, X509Certificate caCert)
        {
            this.brokerHostName = brokerHostName;
            this.brokerPort = brokerPort;
            this.secure = secure;
            this.caCert = caCert;
        }

        /// <summary>
        /// Opens the connection and sends CONNECT; returns the CONNACK return code (0 = accepted).
        /// A refused connection is closed again.
        /// </summary>
        public byte Connect(string clientId)
        {
            tcpClient = new TcpClient(brokerHostName, brokerPort);
            stream = tcpClient.GetStream();
            if (secure)
            {
                var ssl = new SslStream(stream, false, ValidateServerCertificate);
                ssl.AuthenticateAsClient(brokerHostName);
                stream = ssl;
            }

            var body = new List<byte>();
            AddString(body, "MQTT");
            body.Add(4);    // protocol level 3.1.1
            body.Add(0x02); // clean session
            body.Add(KeepAliveSeconds >> 8);
            body.Add(KeepAliveSeconds & 0xFF);
            AddString(body, clientId ?? string.Empty);
            Send(CONNECT, body);

            tcpClient.ReceiveTimeout = TimeoutMilliseconds;
            byte header;
            byte[] ack = ReadPacket(out header);
            tcpClient.ReceiveTimeout = 0;
            if ((header & 0xF0) != CONNACK || ack.Length < 2)
            {
                Close();
                throw new IOException("The broker did not answer CONNECT with CONNACK");
            }
            if (ack[1] != 0)
            {
                Close();
                return ack[1];
            }

            new Thread(ReceiveLoop) { IsBackground = true, Name = "MqttClient receive" }.Start();
            keepAliveTimer = new Timer(KeepAlive, null, 1000, 1000);
            return 0;
        }

        /// <summary>
        /// Subscribes to the topics at the given QoS levels and waits for the broker's SUBACK;
        /// returns the packet id of the request.
        /// </summary>
        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            if (topics == null || qosLevels == null || topics.Length == 0 || topics.Length != qosLevels.Length)
            {
                throw new ArgumentException("Each topic needs one QoS level");
            }
            ushort packetId = NextPacketId();
            var body = new List<byte> { (byte)(packetId >> 8), (byte)(packetId & 0xFF) };
            for (int i = 0; i < topics.Length; i++)
            {
                AddString(body, topics[i]);
                body.Add(qosLevels[i]);
            }

            var acked = new ManualResetEvent(false);
            lock (pendingAcks)
            {
                pendingAcks[packetId] = acked;
            }
            Send(SUBSCRIBE, body);
            // Subscribe blocks here until the SUBACK arrives, or throws IOException after 30
            // seconds. M2Mqtt's Subscribe queues the request and returns the id at once, and
            // reports the SUBACK through its MqttMsgSubscribed event.
            bool answered = acked.WaitOne(TimeoutMilliseconds);
            lock (pendingAcks)
            {
                pendingAcks.Remove(packetId);
            }
            if (!answered)
            {
                throw new IOException("The broker did not answer SUBSCRIBE with SUBACK");
            }
            return packetId;
        }

        /// <summary>
        /// A lost connection ends this loop and closes the client without notice. This stub has no
        /// ConnectionClosed event, unlike M2Mqtt, which raises one.
        /// </summary>
        private void ReceiveLoop()
        {
            try
            {
                while (true)
                {
                    byte header;
                    byte[] body = ReadPacket(out header);
                    switch (header & 0xF0)
                    {
                        case PUBLISH:
                            OnPublish(header, body);
                            break;
                        case SUBACK:
                            ushort packetId = (ushort)((body[0] << 8) | body[1]);
                            lock (pendingAcks)
                            {
                                ManualResetEvent acked;
                                if (pendingAcks.TryGetValue(packetId, out acked))
                                {
                                    acked.Set();
                                }
                            }
                            break;
                        case PINGRESP:
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // The connection is gone (closed by the broker or the network).
                Close();
            }
        }

        private void OnPublish(byte header, byte[] body)
        {
            int qos = (header >> 1) & 0x03;
            int topicLength = (body[0] << 8) | body[1];
            string topic = Encoding.UTF8.GetString(body, 2, topicLength);
            int offset = 2 + topicLength;
            if (qos > 0)
            {
                byte idHigh = body[offset], idLow = body[offset + 1];
                offset += 2;
                // A QoS 2 message is passed on at once and never answered with PUBREC. M2Mqtt
                // instead runs the PUBREC, PUBREL and PUBCOMP exchange for QoS 2.
                if (qos == 1)
                {
                    Send(PUBACK, new List<byte> { idHigh, idLow });
                }
            }
            var message = new byte[body.Length - offset];
            Array.Copy(body, offset, message, 0, message.Length);
            MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(topic, message));
        }

        private void KeepAlive(object state)
        {
            try
            {
                // A PINGREQ goes out when nothing else was sent for most of the keep-alive period.
                if ((DateTime.UtcNow - lastSent).TotalSeconds >= KeepAliveSeconds * 3 / 4)
                {
                    Send(PINGREQ, new List<byte>());
                }
            }
            catch (Exception)
            {
                Close();
            }
        }

        private void Send(byte header, List<byte> body)
        {
            var packet = new List<byte> { header };
            int length = body.Count;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.Add(length > 0 ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            packet.AddRange(body);
            lock (writeLock)
            {
                stream.Write(packet.ToArray(), 0, packet.Count);
                stream.Flush();
                lastSent = DateTime.UtcNow;
            }
        }

        private byte[] ReadPacket(out byte header)
        {
            header = ReadBytes(1)[0];
            int length = 0, multiplier = 1;
            byte digit;
            do
            {
                digit = ReadBytes(1)[0];
                length += (digit & 0x7F) * multiplier;
                multiplier *= 128;
            } while ((digit & 0x80) != 0);
            return ReadBytes(length);
        }

        private byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("The broker closed the connection");
                }
                read += n;
            }
            return buffer;
        }

        private ushort NextPacketId()
        {
            // Packet ids run 1..65535; 0 is not allowed.
            return (ushort)((Interlocked.Increment(ref lastPacketId) - 1) % 65535 + 1);
        }

        private static void AddString(List<byte> body, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            body.Add((byte)(bytes.Length >> 8));
            body.Add((byte)(bytes.Length & 0xFF));
            body.AddRange(bytes);
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }
            if (caCert == null || errors != SslPolicyErrors.RemoteCertificateChainErrors)
            {
                return false;
            }
            // A chain that ends at the given CA certificate is accepted.
            var caChain = new X509Chain();
            caChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            caChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            caChain.ChainPolicy.ExtraStore.Add(new X509Certificate2(caCert));
            if (!caChain.Build(new X509Certificate2(certificate)))
            {
                return false;
            }
            var root = caChain.ChainElements[caChain.ChainElements.Count - 1].Certificate;
            return root.Thumbprint == new X509Certificate2(caCert).Thumbprint;
        }

        private void Close()
        {
            keepAliveTimer?.Dispose();
            try
            {
                stream?.Dispose();
                tcpClient?.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
