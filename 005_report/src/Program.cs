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

			if (args.Length == 0)
            {
                args = new List<string>() { "-type:1", "-channel:p2", "-atype:install" }.ToArray();
            }

			// These defaults apply only when arguments are given but omit a key.
			string type = "1";
            string atype = "activate";
            string channel = "test";
			foreach (string param in args)
			{
				// An argument whose value contains a colon splits into more than two parts and is
				// ignored.
				string[] ps = param.Split(':');
                if (ps.Length == 2)
                {
					if (ps[0] == "-type")
					{
						type = ps[1];
					}
                    else if (ps[0] == "-atype")
                    {
                        atype = ps[1];
                    }
                    else if (ps[0] == "-channel")
                    {
                        channel = ps[1];
                    }
				}
			}

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

			// Any other atype value sends nothing.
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
            // The values go into the JSON verbatim, so channel and type must not contain quotes or
            // backslashes.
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
                string _macAddress = string.Empty;
                ManagementClass _mcMnanagement = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection _moCollection = _mcMnanagement.GetInstances();
                foreach (ManagementObject _mo in _moCollection)
                {
                    // The loop keeps overwriting, so the last IP-enabled adapter's address is
                    // sent. With no such adapter the result is an empty string; "unknown" is
                    // returned only when WMI itself throws.
                    if ((bool)_mo["IPEnabled"] == true)
                    {
                        _macAddress = _mo["MacAddress"].ToString();
                    }
                }
                return _macAddress;
            }
            catch
            {
                return "unknown";
            }
		}



		public static void Post(string url, string data)
        {
			try
			{
				HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
				request.Method = "post";
				byte[] by = Encoding.UTF8.GetBytes(data);
				request.ContentLength = by.Length;
				request.ContentType = "application/json; charset=utf-8";
				// Timeout is in milliseconds, so a server slower than 0.3 s makes the post throw,
				// and the catch below discards it.
				request.Timeout = 300;

				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(by, 0, by.Length);
				}

				using (WebResponse wr = request.GetResponse())
				{
					using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
					{
						string value = sr.ReadToEnd();
					}
				}
			}
			catch (Exception)
			{
				
			}
		}
    }
}
