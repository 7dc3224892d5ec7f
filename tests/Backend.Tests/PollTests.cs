using System;
using System.Xml.Linq;
using HelpersAutoprov;
using Xunit;

namespace Backend.Tests
{
	// poll.aspx and poll2.aspx answer the same data alike: each case runs on both pages
	public class PollTests
	{
		private static string Scheme(string columns = "", string values = "")
		{
			string guid = Site.NewGuid();
			Site.Sql("INSERT INTO Schemes (GUID" + columns + ") VALUES (@p0" + values + ")", guid);
			return guid;
		}

		private static string Account(string scheme, string group, int pollIndex)
		{
			string guid = Site.NewGuid();
			Site.Sql("INSERT INTO Accounts (GUID, SchemeGUID, GroupGUID, pollIndex) VALUES (@p0, @p1, @p2, @p3)", guid, scheme, group, pollIndex);
			return guid;
		}

		private static string Group(string scheme, int pollIndex, bool priorPoll)
		{
			string guid = Site.NewGuid();
			Site.Sql("INSERT INTO AccountGroups (GUID, SchemeGUID, pollIndex, priorPoll) VALUES (@p0, @p1, @p2, @p3)", guid, scheme, pollIndex, priorPoll);
			return guid;
		}

		private static string Message(string column, string guid, string text, int days)
		{
			string editor = Site.NewGuid(), id = Site.NewGuid().Substring(0, 8);
			Site.Sql("INSERT INTO PollMessageEditor (GUID, Message, Position) VALUES (@p0, @p1, 2)", editor, text);
			Site.Sql("INSERT INTO PollMessages (GUID, PollMessageID, " + column + ", MessageEditorGUID, MessageDateLimit) VALUES (@p0, @p1, @p2, @p3, NOW() + INTERVAL @p4 DAY)",
			         Site.NewGuid(), id, guid, editor, days);
			return id;
		}

		private static XElement Poll(string page, string scheme, string account = "", string lic = null)
		{
			return Site.GetXml(string.Format("{0}?lic={1}&lcid=1031&sch={2}&acc={3}&aid=x", page, lic ?? Site.NewGuid(), scheme, account));
		}

		private static XElement Command(XElement response)
		{
			return response.Element("Command");
		}

		private static string Error(XElement response)
		{
			XElement errors = response.Element("Errors");
			return errors == null ? null : (string)errors.Element("Error").Attribute("Description");
		}

		[Theory]
		[InlineData("poll.aspx")]
		[InlineData("poll2.aspx")]
		public void Poll_ActiveSchemeAddedAfterTheStart_AnswersItsPollIndex(string page)
		{
			string scheme = Scheme(", pollIndex", ", 1");

			var response = Poll(page, scheme);

			Assert.Null(Error(response));
			Assert.Equal("In1", (string)Command(response).Attribute("Value"));
			Assert.EndsWith("message.aspx?type=8&lcid=1031", (string)response.Element("Message").Attribute("Value"));
			Assert.NotNull(response.Element("TimeStamp"));
		}

		[Theory]
		[InlineData("poll.aspx")]
		[InlineData("poll2.aspx")]
		public void Poll_WithoutScheme_AnswersEmptySchemeGUID(string page)
		{
			var response = Site.GetXml(page + "?lic=ABC");

			Assert.Equal("4", (string)response.Element("Errors").Element("Error").Attribute("Code"));
			Assert.Equal("EmptySchemeGUID", Error(response));
			Assert.Equal("EmptyLICID", Error(Site.GetXml(page + "?sch=x")));
		}

		[Theory]
		[InlineData("poll.aspx")]
		[InlineData("poll2.aspx")]
		public void Poll_UnknownInactiveOrExpiredScheme_AnswersNoActiveScheme(string page)
		{
			Assert.Equal("NoActiveScheme", Error(Poll(page, "unknown-scheme")));
			Assert.Equal("NoActiveScheme", Error(Poll(page, Scheme(", active", ", 0"))));
			Assert.Equal("NoActiveScheme", Error(Poll(page, Scheme(", validUntil", ", NOW() - INTERVAL 2 DAY"))));
			Assert.Null(Error(Poll(page, Scheme(", validUntil", ", NOW() + INTERVAL 2 DAY"))));
		}

		[Theory]
		[InlineData("poll.aspx")]
		[InlineData("poll2.aspx")]
		public void Poll_PollIndex_ComesFromTheAccountElseItsGroupElseTheScheme(string page)
		{
			string scheme = Scheme(", pollIndex", ", 1");
			string reloadGroup = Group(scheme, 3, false), noneGroup = Group(scheme, -1, false), priorGroup = Group(scheme, 3, true);
			string own = Account(scheme, reloadGroup, 0), fromGroup = Account(scheme, reloadGroup, -1), fromScheme = Account(scheme, noneGroup, -1), groupFirst = Account(scheme, priorGroup, 0);
			string withoutGroup = Account(scheme, "", -1);
			string priorScheme = Scheme(", pollIndex, priorPoll", ", 0, 1");
			string schemeFirst = Account(priorScheme, Group(priorScheme, 3, true), 1);

			Assert.Equal("nothing", (string)Command(Poll(page, scheme, own)).Attribute("Value"));
			Assert.Equal("actionId", (string)Command(Poll(page, scheme, fromGroup)).Attribute("Value"));
			Assert.Equal("In1", (string)Command(Poll(page, scheme, fromScheme)).Attribute("Value"));
			var response = Poll(page, scheme, withoutGroup);
			Assert.Null(Error(response));
			Assert.Equal("In1", (string)Command(response).Attribute("Value"));
			Assert.Equal("actionId", (string)Command(Poll(page, scheme, groupFirst)).Attribute("Value"));
			Assert.Equal("nothing", (string)Command(Poll(page, priorScheme, schemeFirst)).Attribute("Value"));
		}

		[Theory]
		[InlineData("poll.aspx")]
		[InlineData("poll2.aspx")]
		public void Poll_ReloadInDate_AnswersItsActionId(string page)
		{
			string scheme = Scheme(", pollIndex", ", 1");
			string account = Account(scheme, "", 1), past = Account(scheme, "", 1);
			Site.Sql("INSERT INTO PollReloads (AccountGUID, PollDateLimit, PollActionID) VALUES (@p0, NOW() + INTERVAL 1 HOUR, '42'), (@p1, NOW() - INTERVAL 1 HOUR, '43')", account, past);
			Site.Sql("INSERT INTO PollReloads (SchemeGUID, PollDateLimit, PollActionID) VALUES (@p0, NOW() + INTERVAL 1 HOUR, '44')", scheme);

			var reload = Command(Poll(page, scheme, account));
			Assert.Equal("actionId", (string)reload.Attribute("Value"));
			Assert.Equal("42", (string)reload.Attribute("ActionID"));
			Assert.Null(Command(Poll(page, scheme, past)).Attribute("ActionID"));
			Assert.Equal("44", (string)Command(Poll(page, scheme)).Attribute("ActionID"));
		}

		[Theory]
		[InlineData("poll.aspx")]
		[InlineData("poll2.aspx")]
		public void Poll_MessageInDate_ComesFromTheAccountElseItsGroupElseTheScheme(string page)
		{
			string scheme = Scheme(", pollIndex", ", 1");
			string group = Group(scheme, -1, false);
			string account = Account(scheme, group, -1), groupOnly = Account(scheme, group, -1), other = Account(scheme, "", 1);
			string accountMessage = Message("AccountGUID", account, "für dich", 1);
			Message("AccountGUID", groupOnly, "expired", -1);
			string groupMessage = Message("GroupGUID", group, "group", 1);
			string schemeMessage = Message("SchemeGUID", scheme, "scheme", 1);

			var command = Command(Poll(page, scheme, account));
			Assert.Equal(accountMessage, (string)command.Attribute("MessageID"));
			var body = XElement.Parse(command.Value);
			Assert.Equal("TopRight", (string)body.Attribute("Position"));
			Assert.Equal("für dich", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(body.Value)));
			Assert.Equal(groupMessage, (string)Command(Poll(page, scheme, groupOnly)).Attribute("MessageID"));
			Assert.Equal(schemeMessage, (string)Command(Poll(page, scheme, other)).Attribute("MessageID"));
		}

		[Theory]
		[InlineData("poll.aspx")]
		[InlineData("poll2.aspx")]
		public void Poll_SchemeSeats_RefuseAPhonePastMaxLicencesAndDemosAreNotCounted(string page)
		{
			string scheme = Scheme(", maxLicences, pollTimer", ", 1, 60");

			Assert.Null(Error(Site.GetXml(page + "?lic=DEMO&isdemo=1&sch=" + scheme)));
			Assert.Null(Error(Poll(page, scheme, "", "PHONE1")));
			Assert.Null(Error(Poll(page, scheme, "", "PHONE1")));
			Assert.Equal("NotEnoughSeatsForScheme", Error(Poll(page, scheme, "", "PHONE2")));
		}

		[Theory]
		[InlineData("poll.aspx")]
		[InlineData("poll2.aspx")]
		public void Poll_SecureCrypt_DecryptsTheLicidAndEncryptsTheAnswer(string page)
		{
			Site.GetText("xwcg.aspx"); // the phone's first call, which sets the unlicensed server's salt key
			string scheme = Scheme(", maxLicences, pollTimer", ", 1, 60");
			string lic = Site.Encode(HelpersNinjaTools.EncryptString("PHONE1", "1234567890"));
			Site.GetText(string.Format("{0}?lic=PHONE1&sch={1}", page, scheme));

			string answer = Site.GetText(string.Format("{0}?sc=1&lic={1}&sch={2}", page, lic, scheme));

			Assert.Null(Error(XElement.Parse(HelpersNinjaTools.DecryptString(answer, "1234567890"))));
		}
	}
}
