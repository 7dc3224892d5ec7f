using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using MySqlConnector;

namespace Backend.Tests
{
	// the running site and its database, as web/web.config names it
	public static class Site
	{
		public const string Url = "http://127.0.0.1:8080/";

		public static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

		public static HttpResponseMessage Get(string path)
		{
			return Client.GetAsync(Url + path).Result;
		}

		public static string GetText(string path)
		{
			return Get(path).Content.ReadAsStringAsync().Result;
		}

		public static XElement GetXml(string path)
		{
			return XElement.Parse(GetText(path));
		}

		private static string ConnectionString
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!File.Exists(Path.Combine(dir, "web", "web.config")))
					dir = Path.GetDirectoryName(dir);
				return XDocument.Load(Path.Combine(dir, "web", "web.config")).Descendants("add")
					.First(x => (string)x.Attribute("name") == "Autoprov").Attribute("connectionString").Value;
			}
		}

		// runs the statements with @p0, @p1 ... bound to the values
		public static void Sql(string sql, params object[] values)
		{
			using (MySqlConnection connection = new MySqlConnection(ConnectionString))
			{
				connection.Open();
				MySqlCommand command = new MySqlCommand(sql, connection);
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("@p" + i, values[i]);
				command.ExecuteNonQuery();
			}
		}

		public static string NewGuid()
		{
			return Guid.NewGuid().ToString();
		}

		public static string Encode(string value)
		{
			return WebUtility.UrlEncode(value);
		}
	}
}
