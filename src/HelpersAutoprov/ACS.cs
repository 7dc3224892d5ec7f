using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace HelpersAutoprov
{
	// a client of a scheme's ACS server: asks it for the phone's parameters, one Name=Value a line
	public static class ACS
	{
		public enum EventCodes
		{
			Poll,
			PollRequest,
			UserRequestSchemes
		}

		public struct ACSParam
		{
			public string Name;
			public string Value;

			public ACSParam(string name, string value)
			{
				Name = name;
				Value = value;
			}
		}

		public static ArrayList RequestParams(string server, string schemeGUID, string licid, int lcid, string username, string password,
		                                      EventCodes eventCode, bool logBootstrap, bool overrideUrl, string logFolder)
		{
			ArrayList results = new ArrayList();
			string url = overrideUrl ? server : string.Format("{0}{1}scheme={2}&licid={3}&lcid={4}&username={5}&password={6}&event={7}",
				server, server.Contains("?") ? "&" : "?", HttpUtility.UrlEncode(schemeGUID), HttpUtility.UrlEncode(licid), lcid,
				HttpUtility.UrlEncode(username), HttpUtility.UrlEncode(password), eventCode);
			try
			{
				string answer;
				using (WebClient client = new WebClient())
				{
					client.Encoding = Encoding.UTF8;
					answer = client.DownloadString(url);
				}
				if (logBootstrap)
				{
					Directory.CreateDirectory(logFolder);
					File.AppendAllText(Path.Combine(logFolder, "acs_bootstrap.log"), string.Format("{0:s} {1}{2}{3}{2}", DateTime.Now, overrideUrl ? url : url.Replace("&password=" + HttpUtility.UrlEncode(password) + "&", "&password=***&"), Environment.NewLine, answer));
				}
				foreach (string line in answer.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int pos = line.IndexOf('=');
					if (pos > 0)
						results.Add(new ACSParam(line.Substring(0, pos).Trim(), line.Substring(pos + 1)));
				}
			}
			catch (Exception ex)
			{
				results.Add(new ACSParam("Error", ex.Message));
			}
			return results;
		}
	}
}
