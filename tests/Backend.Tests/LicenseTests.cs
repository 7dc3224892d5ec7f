using System.Net;
using Xunit;

namespace Backend.Tests
{
	public class LicenseTests
	{
		[Fact]
		public void License_SendsTheCallerOnToTheLicensingWizardWithItsQuery()
		{
			var response = Site.Get("license.aspx?lang=de&x=1");

			Assert.Equal(HttpStatusCode.Found, response.StatusCode);
			Assert.EndsWith("licensing/default/license.aspx?lang=de&x=1", response.Headers.Location.ToString());
		}
	}
}
