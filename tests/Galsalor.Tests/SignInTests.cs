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

    [Fact]
    public void AdminSignInIsRefusedByTheLicenceAndSentToRegister()
    {
        var b = new Browser();
        b.Get("Admin/AdminLogin.aspx");
        b.Post("BT_Login", new() { ["TxtUserID"] = Browser.Unique("adm"), ["TxtPassWord"] = "pass1234" });
        Assert.Contains("alert('本软件未授权');window.location.href='../register/Register.aspx';", b.Html);
        Assert.EndsWith("/Admin/AdminLogin.aspx", b.Url);
        b.Get("register/Register.aspx");
        Assert.Contains("btnSubmit", b.Html);
    }
}
