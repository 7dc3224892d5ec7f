using System.Linq;
using System.Net;
using System.Threading.Tasks;
using HelpersAutoprov;
using Xunit;

namespace Backend.Tests
{
	public class XwcgTests
	{
		private const string Salt = "1234567890"; // the unlicensed server's default salt key

		// each value encrypted as the phone sends it
		private static string Query(params string[] nameValues)
		{
			string query = "";
			for (int i = 0; i + 1 < nameValues.Length; i += 2)
				query += string.Format("&{0}={1}", nameValues[i], Site.Encode(HelpersNinjaTools.EncryptString(nameValues[i + 1], Salt)));
			return "xwcg.aspx?" + query.TrimStart('&');
		}

		// the answer's HTML lines, as a browser shows them
		private static string[] Lines(string answer)
		{
			return answer.Replace("<br>", "\n").Split('\n').Select(WebUtility.HtmlDecode).ToArray();
		}

		private static string[] Key(params string[] nameValues)
		{
			return Lines(Site.GetText(Query(nameValues)));
		}

		private static string Value(string[] key, string name)
		{
			string line = key.TakeWhile(x => x != "[SkipList]").FirstOrDefault(x => x.StartsWith(name + "="));
			return line == null ? null : line.Substring(name.Length + 1);
		}

		private static string Template(string baseTemplate, params string[] nameValues)
		{
			string guid = Site.NewGuid();
			Site.Sql("INSERT INTO Templates (GUID, BaseTemplateGUID) VALUES (@p0, @p1)", guid, baseTemplate);
			for (int i = 0; i + 1 < nameValues.Length; i += 2)
				Site.Sql("INSERT INTO TemplateParams VALUES (@p0, @p1, @p2)", guid, nameValues[i], nameValues[i + 1]);
			return guid;
		}

		private static string Scheme(string template, string columns = "", string values = "")
		{
			string guid = Site.NewGuid();
			Site.Sql("INSERT INTO Schemes (GUID, TemplateGUID" + columns + ") VALUES (@p0, @p1" + values + ")", guid, template);
			return guid;
		}

		private static string Account(string scheme, string group, string columns, params object[] values)
		{
			string guid = Site.NewGuid();
			Site.Sql(string.Format("INSERT INTO Accounts (GUID, SchemeGUID, GroupGUID, {0}) VALUES (@p0, @p1, @p2{1})", columns,
			                       string.Concat(values.Select((x, i) => ", @p" + (i + 3)))), new object[] { guid, scheme, group }.Concat(values).ToArray());
			return guid;
		}

		[Fact]
		public void Xwcg_AccountFoundByItsPC_GetsItsCredentialsAndTheEncryptedPollURLs()
		{
			string scheme = Scheme(Template("", "\\CompilerValue\\EncryptPollRequest", "1"));
			string account = Account(scheme, "", "username, displayName, authUsername, password, winuser, comname", "alice", "Alice <alice@example.com>", "alice-auth", "secret", "alice", "PC1");

			string answer = Site.GetText(Query("id", scheme, "lic", "PHONE1", "lcid", "1031", "winuser", "alice", "ComName", "PC1", "PCIP", "10.0.0.5"));
			var key = Lines(answer);

			Assert.Equal("------------- Phone Parameter -------------", key[0]);
			Assert.Contains("\\\\Computer name=PC1", key);
			Assert.Contains("\\Accounts\\Account_0\\DisplayName=Alice &lt;alice@example.com&gt;<br>", answer);
			Assert.Equal("Alice <alice@example.com>", Value(key, "\\Accounts\\Account_0\\DisplayName"));
			Assert.Equal("alice", Value(key, "\\Accounts\\Account_0\\Username"));
			Assert.Equal("secret", Value(key, "\\Accounts\\Account_0\\Password"));
			Assert.Equal(string.Format("http://127.0.0.1:8080/poll.aspx?sc=1&lic=%%license_id%%&lcid=1031&sch={0}&acc={1}&aid=---ActivationID---", scheme, account),
			             Value(key, "\\AutoProvisioning\\KeepAlivePollFetchURLs"));
			Assert.Equal(6, key.Count(x => x.StartsWith("#http://127.0.0.1:8080/poll2.aspx?sc=1&lic=%%license_id%%&lcid=1031")));
			Assert.Equal("1", Value(key, "\\System\\IsDemoVersion"));
		}

		[Fact]
		public void Xwcg_ConcurrentRequests_EachGetTheirOwnSchemeAndAccount()
		{
			string template = Template("", "\\Audio\\Volume", "9");
			string[] schemes = { Scheme(template), Scheme(template) };
			string[] users = { "dave", "erin" };
			for (int i = 0; i < 2; i++)
				Account(schemes[i], "", "username, winuser", users[i], users[i]);

			var keys = Task.WhenAll(Enumerable.Range(0, 20).Select(i => Site.Client.GetStringAsync(Site.Url + Query("id", schemes[i % 2], "lic", "PHONE1", "winuser", users[i % 2])))).Result.Select(Lines).ToArray();

			for (int i = 0; i < keys.Length; i++)
			{
				Assert.Equal(users[i % 2], Value(keys[i], "\\Accounts\\Account_0\\Username"));
				Assert.Contains("&sch=" + schemes[i % 2] + "&", Value(keys[i], "\\AutoProvisioning\\KeepAlivePollFetchURLs"));
			}
		}

		[Fact]
		public void Xwcg_Errors_AnswerTheErrorTemplateOfTheirMessageType()
		{
			string errorTemplate = Template("", "\\Error\\Text", "error");
			Site.Sql("UPDATE Templates SET MessageType = 1 WHERE GUID = @p0", errorTemplate);
			Site.Sql("DELETE FROM Templates WHERE MessageType IN (1, 4) AND GUID <> @p0", errorTemplate);
			string expiredTemplate = Template("", "\\Error\\Text", "expired");
			Site.Sql("UPDATE Templates SET MessageType = 4 WHERE GUID = @p0", expiredTemplate);
			string template = Template("", "\\Audio\\Volume", "9");

			var missingLic = Key("id", Scheme(template));
			var missingId = Key("lic", "PHONE1");
			var unknown = Key("id", "unknown-scheme", "lic", "PHONE1");
			var expired = Key("id", Scheme(template, ", validUntil", ", NOW() - INTERVAL 1 DAY"), "lic", "PHONE1");
			var noTemplate = Key("id", Scheme(""), "lic", "PHONE1");

			foreach (var key in new[] { missingLic, missingId, unknown, expired, noTemplate })
			{
				Assert.Equal("------------- Error Parameter -------------", key[0]);
				Assert.Null(Value(key, "\\Audio\\Volume"));
			}
			Assert.EndsWith("message.aspx?type=2&lcid=1033", Value(missingLic, "\\AutoProvisioning\\AfterAutoProvImportedMessageInfoURL"));
			Assert.EndsWith("message.aspx?type=3&lcid=1033", Value(missingId, "\\AutoProvisioning\\AfterAutoProvImportedMessageInfoURL"));
			Assert.EndsWith("message.aspx?type=3&lcid=1033", Value(unknown, "\\AutoProvisioning\\AfterAutoProvImportedMessageInfoURL"));
			Assert.EndsWith("message.aspx?type=4&lcid=1033", Value(expired, "\\AutoProvisioning\\AfterAutoProvImportedMessageInfoURL"));
			Assert.EndsWith("message.aspx?type=1&lcid=1033", Value(noTemplate, "\\AutoProvisioning\\AfterAutoProvImportedMessageInfoURL"));
			Assert.Equal("error", Value(unknown, "\\Error\\Text"));
			Assert.Equal("expired", Value(expired, "\\Error\\Text"));
		}

		[Fact]
		public void Xwcg_Account_FoundByIntUsernameElseByForcedFieldsElseTheCredentialsAreHidden()
		{
			string template = Template("", "\\Accounts\\Account_0\\IntPassword", "x", "\\Accounts\\Account_1\\Username", "template1");
			string scheme = Scheme(template, ", forceUsername, forcePassword", ", 1, 1");
			string account = Account(scheme, "", "username, password, intusername, intpassword", "bob", "pw", "bob-int", "int-pw");
			Site.Sql("INSERT INTO AccountCredentials (AccountGUID, CredentialsIndex, DisplayName, Username) VALUES (@p0, 1, 'Bob 2', 'bob2')", account);
			string ticket = Site.NewGuid();
			Site.Sql("INSERT INTO ak_credentials VALUES (@p0, 'akuser', 'akpw', 'AK User')", ticket);

			var byIntUsername = Key("id", scheme, "lic", "PHONE1", "intusername", "bob-int", "intpassword", "int-pw");
			var byForcedFields = Key("id", scheme, "lic", "PHONE1", "user", "bob", "password", "pw");
			var wrongPassword = Key("id", scheme, "lic", "PHONE1", "user", "bob", "password", "guess");
			var byTicket = Key("id", Scheme(template), "lic", "PHONE1", "akticketid", ticket);

			Assert.Equal("bob", Value(byIntUsername, "\\Accounts\\Account_0\\Username"));
			Assert.Equal("pw", Value(byIntUsername, "\\Accounts\\Account_0\\Password"));
			Assert.Equal("bob2", Value(byIntUsername, "\\Accounts\\Account_1\\Username"));
			Assert.Null(Value(byIntUsername, "\\Accounts\\Account_1\\DisplayName"));
			Assert.Equal("bob2", Value(byForcedFields, "\\Accounts\\Account_1\\Username"));
			Assert.Equal("", Value(wrongPassword, "\\Accounts\\Account_0\\Password"));
			Assert.Equal("", Value(wrongPassword, "\\Accounts\\Account_0\\IntPassword"));
			Assert.Equal("template1", Value(wrongPassword, "\\Accounts\\Account_1\\Username"));
			Assert.Equal("akuser", Value(byTicket, "\\Accounts\\Account_0\\Username"));
			Assert.Equal("akpw", Value(byTicket, "\\Accounts\\Account_0\\Password"));
		}

		[Fact]
		public void Xwcg_Template_GroupOverSchemeOverBaseWithTheSkipList()
		{
			string baseTemplate = Template("", "\\Audio\\Volume", "5", "\\Base\\Only", "b");
			string template = Template(baseTemplate, "\\Audio\\Volume", "9", "\\Audio\\Mic", "3", "\\CompilerValue\\BrandFileName", "brand.png",
			                           "\\System\\Recording\\UserLocation", "C:\\rec\\%%Username%%");
			Site.Sql("INSERT INTO TemplateSkips VALUES (@p0, '\\\\Audio\\\\Volume', 2)", template);
			string scheme = Scheme(template);
			string group = Site.NewGuid();
			Site.Sql("INSERT INTO AccountGroups (GUID, SchemeGUID, TemplateGUID) VALUES (@p0, @p1, @p2)", group, scheme, Template("", "\\Audio\\Mic", "7"));
			Account(scheme, group, "username, winuser", "carol", "carol");

			var key = Key("id", scheme, "lic", "PHONE1", "winuser", "carol");

			Assert.Equal("7", Value(key, "\\Audio\\Mic"));
			Assert.Equal("5", Value(key, "\\Audio\\Volume"));
			Assert.Contains("\\Audio\\Volume=Skip", key);
			Assert.Contains("\\Base\\Only=Keep", key);
			Assert.Null(Value(key, "\\Base\\Only"));
			Assert.Null(Value(key, "\\CompilerValue\\BrandFileName"));
			Assert.Null(Value(key, "\\System\\OneInstanceMutexName"));
			Assert.Equal("C:\\rec\\carol", Value(key, "\\System\\Recording\\UserLocation"));
		}

		[Fact]
		public void Xwcg_ComputedParameters_PlainPollURLsTimerLanguageAndSchemeExpiry()
		{
			string template = Template("", "\\Audio\\Volume", "9");
			string ending = Scheme(template, ", pollTimer, validUntil", ", 45, NOW() + INTERVAL 3 DAY");
			string lasting = Scheme(template, ", validUntil", ", NOW() + INTERVAL 30 DAY");

			var key = Key("id", ending, "lic", "PHONE1", "lcid", "abc");

			Assert.Equal(string.Format("http://127.0.0.1:8080/poll.aspx?lic=PHONE1&lcid=1033&sch={0}&acc=&aid=---ActivationID---", ending),
			             Value(key, "\\AutoProvisioning\\KeepAlivePollFetchURLs"));
			Assert.Equal("45", Value(key, "\\AutoProvisioning\\KeepAlivePollTimerSeconds"));
			Assert.Equal("0", Value(key, "\\AutoProvisioning\\KeepAlivePollActivated"));
			Assert.Equal("http://127.0.0.1:8080/message.aspx?type=7&lcid=1033", Value(key, "\\AutoProvisioning\\AfterAutoProvImportedMessageInfoURL"));
			Assert.Equal("http://127.0.0.1:8080/message.aspx", Value(Key("id", lasting, "lic", "PHONE1", "lcid", "1031"), "\\AutoProvisioning\\AfterAutoProvImportedMessageInfoURL"));
			Assert.Equal("[URLS]", Value(key, "\\System\\Contacts\\ContactURLs"));
			Assert.Contains("#1=http://127.0.0.1:8080/contacts.aspx?id=<$tagstr>", key);
		}
	}
}
