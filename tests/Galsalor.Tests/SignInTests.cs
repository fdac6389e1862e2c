/*
 * Checks the admin sign-in page: signing out, refusing sign-in while the software is unlicensed,
 * and showing the site name read from setting C012.
 */
using Xunit;

namespace Galsalor.Tests;

public class SignInTests
{
    [Fact]
    public void SignOutReturnsToAdminSignIn()
    {
        var b = new Browser().Get("Admin/AdminLoginOut.aspx");
        // Signing out, even with no session, ends on the admin sign-in page with its login button.
        Assert.EndsWith("/Admin/AdminLogin.aspx", b.Url);
        Assert.Contains("BT_Login", b.Html);
    }

    [Fact]
    public void AdminSignInIsRefusedByTheLicenceAndSentToRegister()
    {
        var b = new Browser().Get("Admin/AdminLogin.aspx");
        b.Post("BT_Login", new() { ["TxtUserID"] = Browser.Unique("adm"), ["TxtPassWord"] = "pass1234" });
        // The refusal is an alert that redirects to the register page, while the response itself
        // is still the sign-in page.
        Assert.Contains("alert('本软件未授权');window.location.href='../register/Register.aspx';", b.Html);
        Assert.EndsWith("/Admin/AdminLogin.aspx", b.Url);
        Assert.Contains("btnSubmit", b.Get("register/Register.aspx").Html);
    }

    // issue 3: the site name is read from BS_Config (C012), through the SQL Server stand-in
    [Fact]
    public void AdminSignInShowsTheSiteNameFromTheSettings()
    {
        var name = Browser.Unique("选课");
        // The setting is changed through the admin browser. The finally block puts the default
        // name back even if an assertion fails.
        Fixtures.SetConfig("C012", name);
        try
        {
            Assert.StartsWith("编辑设置成功", Fixtures.Admin.Msg());
            Assert.Contains("<h1>" + name + "</h1>", new Browser().Get("Admin/AdminLogin.aspx").Html);
        }
        finally
        {
            Fixtures.SetConfig("C012", "25175选课系统");
        }
        // After the restore, the heading must show the default name again.
        Assert.Contains("<h1>25175选课系统</h1>", new Browser().Get("Admin/AdminLogin.aspx").Html);
    }
}
