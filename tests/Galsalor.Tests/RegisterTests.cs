/*
 * Tests the pages under register/: creating an admin account, refusing a duplicate account, and
 * resetting a password through an admin session. Results are checked on the admin list page, where
 * an account's row shows the start of its password's MD5 hash. `Register` fills every field of the
 * form with fixed values except the account and password.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Galsalor.Tests;

/// <summary>The register pages under ~/register/, with the licence in force.</summary>
public class RegisterTests
{
    /// <summary>Fills in and submits the register form.</summary>
    static Browser Register(Browser b, string user, string pass = "pass1234") =>
        b.Get("register/Register.aspx").Post("btnSubmit", new()
        {
            ["TxtCustName"] = "实验中学", ["TxtContacts"] = "李老师", ["TxtQQ"] = "12345", ["TxtTelePhone"] = "02012345678",
            ["TxtEmail"] = "li@example.com", ["txtt_user"] = user, ["txtt_pass"] = pass, ["txtt_pass2"] = pass,
        });

    /// <summary>The row of an account on the admin list.</summary>
    static string AdminRow(Browser admin, string user) => admin.Get("Admin/BS_Admin.aspx").RowHtml(user);

    /// <summary>
    /// Lower-case hex MD5 of the UTF-8 text. The tests compare only its first 8 characters with
    /// what the admin row shows.
    /// </summary>
    static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLower();

    [Fact]
    public void RegisterCreatesTheAdminButStaysUnlicensed()
    {
        var user = Browser.Unique("reg");
        var b = Register(new Browser(), user);
        // After registering, the browser stays on the register form, and no registration-complete
        // text appears.
        Assert.EndsWith("/register/Register.aspx", b.Url);
        Assert.Contains("btnSubmit", b.Html);
        Assert.DoesNotContain("已完成授权注册", b.Html);

        var row = AdminRow(Browser.Admin(), user);
        Assert.Contains("系统管理员", row);
        // The new account is listed as a system administrator with the hash of the default
        // password.
        Assert.Contains(Md5("pass1234").Substring(0, 8), row);
    }

    [Fact]
    public void RegisterRefusesAnAccountNameAlreadyTaken()
    {
        var user = Browser.Unique("dup");
        Register(new Browser(), user);
        // Registering the same account again, even with another password, must produce the
        // duplicate-name alert.
        Assert.Contains("alert('用户名已存在！');", Register(new Browser(), user, "other567").Html);
    }

    [Fact]
    public void PasswordResetSetsTheNewPasswordAndShowsComplete()
    {
        var admin = Browser.Admin();
        var b = admin.Get("register/RPReply.aspx?UserID=" + admin.UserID);
        // The form comes pre-filled with the account given in the query string.
        Assert.Contains("value=\"" + admin.UserID + "\"", b.Html);
        b.Post("btnUpdate", new() { ["txtt_pass"] = "newpass99", ["txtt_pass2"] = "newpass99" });
        Assert.EndsWith("/register/RPComplete.aspx", b.Url);
        Assert.Contains("密码重设成功", b.Html);
        // The admin row must now show the hash of the new password.
        Assert.Contains(Md5("newpass99").Substring(0, 8), AdminRow(admin, admin.UserID));
    }

    [Fact]
    public void PasswordResetWithoutAnAdminSessionIsSentToSignIn()
    {
        // A fresh browser has no admin session, so the reset form must not appear.
        var b = new Browser().Get("register/RPReply.aspx?UserID=" + Browser.Admin().UserID);
        Assert.DoesNotContain("btnUpdate", b.Html);
        Assert.Contains("/Admin/AdminLogin.aspx", b.Html);
    }

    [Fact]
    public void RegistrationsAtTheSameTimeEachGetTheirOwnID()
    {
        // Eight unique accounts, each registered from its own browser so that no session is
        // shared.
        var users = Enumerable.Range(0, 8).Select(_ => Browser.Unique("par")).ToList();
        var forms = users.Select(_ => new Browser()).ToList();
        // All registrations run at once. Each must succeed and appear on the admin list
        // afterwards.
        Parallel.For(0, users.Count, i => Register(forms[i], users[i]));
        Assert.All(forms, b => Assert.Equal(System.Net.HttpStatusCode.OK, b.Status));
        var list = Browser.Admin().Get("Admin/BS_Admin.aspx");
        Assert.All(users, u => Assert.True(list.Row(u) >= 0, u));
    }

    [Fact]
    public void PasswordResetRefusesMoreThan100Characters()
    {
        var admin = Browser.Admin();
        // 101 characters is one over the allowed maximum.
        var pass = new string('x', 101);
        var b = admin.Get("register/RPReply.aspx?UserID=" + admin.UserID);
        b.Post("btnUpdate", new() { ["txtt_pass"] = pass, ["txtt_pass2"] = pass });
        Assert.Contains("密码最多只能填写100个字符！当前101字符", b.Html);
        // The refused reset must leave the stored hash matching the default password.
        Assert.Contains(Md5("pass1234").Substring(0, 8), AdminRow(admin, admin.UserID));
    }
}
