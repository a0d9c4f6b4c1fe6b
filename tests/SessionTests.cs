/*
 * Checks that a dashboard request without a session gets a 302 to the sign-in page, read before
 * any redirect is followed.
 */
using Xunit;

namespace SAM3.Tests
{
    public class SessionTests
    {
        [Fact]
        public void VisitorWithoutSessionIsSentToSignIn()
        {
            var site = new SiteClient();
            site.Get("DashboardPage.aspx", follow: false);
            Assert.Equal(302, (int)site.Last.StatusCode);
            Assert.EndsWith("/CM1001.aspx", site.Last.Headers.Location.ToString());
        }
    }
}
