using Xunit;

namespace Galsalor.Tests;

public class SignInTests
{
    [Fact]
    public void SignOutReturnsToAdminSignIn()
    {
        var b = new Browser();
        b.Get("Admin/AdminLoginOut.aspx");
        Assert.EndsWith("/Admin/AdminLogin.aspx", b.Url);
        Assert.Contains("BT_Login", b.Html);
    }
}
