using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;
using System.Xml;
using MySqlConnector;

namespace HelpersObnorelPublic
{
	public static class Common
	{
		public enum Base64Coding
		{
			UTF_8,
			Base64String
		}

		private static readonly Random pRandom = new Random();

		public static string MySqlDate(DateTime date, bool withTime)
		{
			return date.ToString(withTime ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		public static string Base64Encode(string text, Base64Coding coding)
		{
			Encoding encoding = coding == Base64Coding.UTF_8 ? Encoding.UTF8 : Encoding.Default;
			return Convert.ToBase64String(encoding.GetBytes(text ?? ""));
		}

		public static string GetRandomString(int length)
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			StringBuilder sb = new StringBuilder();
			lock (pRandom)
			{
				for (int i = 0; i < length; i++)
					sb.Append(chars[pRandom.Next(chars.Length)]);
			}
			return sb.ToString();
		}

		public static bool StringsEqual(string value1, string value2)
		{
			return string.Equals(value1 ?? "", value2 ?? "", StringComparison.OrdinalIgnoreCase);
		}

		public static string ArrayToString(ArrayList list, string separator)
		{
			return string.Join(separator, list.ToArray());
		}
	}

	// the database access that every query class shares
	public static class SQL2
	{
		private static string ConnectionString
		{
			get { return ConfigurationManager.ConnectionStrings["Autoprov"].ConnectionString; }
		}

		public static bool DbIsAccessible()
		{
			try
			{
				using (MySqlConnection connection = new MySqlConnection(ConnectionString))
				{
					connection.Open();
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		// nameValues: "@name", value, "@name", value, ...
		private static MySqlCommand Command(MySqlConnection connection, string sql, object[] nameValues)
		{
			MySqlCommand command = new MySqlCommand(sql, connection);
			for (int i = 0; i + 1 < nameValues.Length; i += 2)
				command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? "");
			return command;
		}

		public static DataTable GetDataTable(string sql, params object[] nameValues)
		{
			using (MySqlConnection connection = new MySqlConnection(ConnectionString))
			using (MySqlDataAdapter adapter = new MySqlDataAdapter(Command(connection, sql, nameValues)))
			{
				DataTable table = new DataTable();
				adapter.Fill(table);
				return table;
			}
		}

		public static DataRow GetFirstRow(string sql, params object[] nameValues)
		{
			DataTable table = GetDataTable(sql, nameValues);
			return table.Rows.Count > 0 ? table.Rows[0] : null;
		}

		public static object GetScalar(string sql, params object[] nameValues)
		{
			using (MySqlConnection connection = new MySqlConnection(ConnectionString))
			{
				connection.Open();
				return Command(connection, sql, nameValues).ExecuteScalar();
			}
		}

		public static int Execute(string sql, params object[] nameValues)
		{
			using (MySqlConnection connection = new MySqlConnection(ConnectionString))
			{
				connection.Open();
				return Command(connection, sql, nameValues).ExecuteNonQuery();
			}
		}
	}

	public static class HTTP
	{
		public static void ResponseString(string text)
		{
			HttpResponse response = HttpContext.Current.Response;
			response.Clear();
			response.Write(text);
			HttpContext.Current.ApplicationInstance.CompleteRequest();
		}

		public static void ResponseBYTE(byte[] data, string fileName)
		{
			HttpResponse response = HttpContext.Current.Response;
			response.Clear();
			response.ContentType = "application/octet-stream";
			response.AddHeader("Content-Disposition", "attachment; filename=" + fileName);
			response.BinaryWrite(data);
			HttpContext.Current.ApplicationInstance.CompleteRequest();
		}
	}

	public static class XML
	{
		public static class XmlBuilder
		{
			public class XmlNodeAttribute
			{
				public string Name;
				public string Value;

				public XmlNodeAttribute(string name, string value)
				{
					Name = name;
					Value = value;
				}
			}

			public static XmlDocument XmlInitXmlDoc(string rootName)
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
				doc.AppendChild(doc.CreateElement(rootName));
				return doc;
			}

			public static XmlNode XmlAppendNode(XmlDocument doc, XmlNode parent, string name, List<XmlNodeAttribute> attributes, string innerText)
			{
				XmlElement node = doc.CreateElement(name);
				foreach (XmlNodeAttribute attribute in attributes)
					node.SetAttribute(attribute.Name, attribute.Value);
				if (!string.IsNullOrEmpty(innerText))
					node.InnerText = innerText;
				return parent.AppendChild(node);
			}

			public static XmlNode XmlAppendNode(XmlDocument doc, XmlNode parent, string name, XmlNodeAttribute attribute, string innerText)
			{
				return XmlAppendNode(doc, parent, name, new List<XmlNodeAttribute> { attribute }, innerText);
			}

			public static XmlNode XmlAppendNode(XmlDocument doc, XmlNode parent, string name, string innerText)
			{
				return XmlAppendNode(doc, parent, name, new List<XmlNodeAttribute>(), innerText);
			}
		}
	}
}
