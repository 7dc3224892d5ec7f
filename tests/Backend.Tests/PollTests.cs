using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
	public class PollTests
	{
		private static XElement Error(XElement response)
		{
			return response.Element("Errors").Element("Error");
		}

		[Theory]
		[InlineData("poll.aspx")]
		[InlineData("poll2.aspx")]
		public void Poll_WithoutScheme_AnswersEmptySchemeGUID(string page)
		{
			var response = Site.GetXml(page + "?lic=ABC");

			Assert.Equal("4", (string)Error(response).Attribute("Code"));
			Assert.Equal("EmptySchemeGUID", (string)Error(response).Attribute("Description"));
			Assert.NotNull(response.Element("TimeStamp"));
		}
	}
}
