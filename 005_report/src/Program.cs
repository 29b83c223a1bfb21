/*
 * Reports this machine to a remote server as either an install or an activation event, identified
 * by the MAC address of a network adapter. Main parses "-key:value" arguments and picks the event,
 * then Work builds a JSON body and sends it in one POST. Lookup and network errors are absorbed,
 * so the program exits either way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace report
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {

			// With no arguments at all, the run becomes an install report of type 1 on channel p2,
			// while arguments that leave out -atype fall back to activate.
			if (args.Length == 0)
            {
                args = new List<string>() { "-type:1", "-channel:p2", "-atype:install" }.ToArray();
            }

			string type = "1";
            string atype = "activate";
            string channel = "test";
			foreach (string param in args)
			{
				// Only arguments with exactly one colon count, so "-channel:a:b" splits into three
				// parts and is ignored, as is any unknown key.
				string[] parts = param.Split(':');
                if (parts.Length == 2)
                {
					if (parts[0] == "-type")
					{
						type = parts[1];
					}
                    else if (parts[0] == "-atype")
                    {
                        atype = parts[1];
                    }
                    else if (parts[0] == "-channel")
                    {
                        channel = parts[1];
                    }
				}
			}

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

			// An atype other than these two values sends nothing.
			if (atype == "activate")
			{
				Work.Activate();
			}
            else if (atype == "install")
            {
                Work.Install(type, channel);
            }

            Application.Exit();
        }
    }

    public class Work
    {
        public static string install_url = "http://admin.reporting.example/record/index/install";
        public static string activate_url = "http://admin.reporting.example/record/index/activate";

        public static void Install(string type, string channel)
        {
            string mac = GetMacAddress();
            // Channel, mac and type are placed into the JSON text exactly as given, e.g.
            // {"channel": "p2","mac": "...","type":"1"}.
            string content = "{\"channel\": \"" + channel + "\",\"mac\": \"" + mac + "\",\"type\":\"" + type + "\"}";
            Work.Post(Work.install_url, content);
        }




		public static void Activate()
        {
            string mac = GetMacAddress();
            string content = "{\"mac\": \"" + mac + "\"}";
            Work.Post(Work.activate_url, content);
        }




		public static string GetMacAddress()
		{
            try
            {
                string macAddress = string.Empty;
                ManagementClass management = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection adapters = management.GetInstances();
                // Each IP-enabled adapter overwrites the previous value, so the last one
                // enumerated wins; with none, the result is an empty string.
                foreach (ManagementObject adapter in adapters)
                {
                    if ((bool)adapter["IPEnabled"] == true)
                    {
                        macAddress = adapter["MacAddress"].ToString();
                    }
                }
                return macAddress;
            }
            catch
            {
                // Any failure while querying adapters yields "unknown" instead of throwing.
                return "unknown";
            }
		}



		public static void Post(string url, string data)
        {
			// Every exception in the request is caught and dropped, so callers get no signal of
			// success or failure.
			try
			{
				HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
				request.Method = "post";
				byte[] bytes = Encoding.UTF8.GetBytes(data);
				request.ContentLength = bytes.Length;
				request.ContentType = "application/json; charset=utf-8";
				// The timeout is in milliseconds, so 300 allows 0.3 seconds each for getting the
				// request stream and the response.
				request.Timeout = 300;

				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
				}

				using (WebResponse response = request.GetResponse())
				{
					using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					{
						// The body is read only to complete the exchange; its content is not used.
						reader.ReadToEnd();
					}
				}
			}
			catch (Exception)
			{
				
			}
		}
    }
}
