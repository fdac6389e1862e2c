using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Galsalor.Tests;

/// <summary>The register pages under ~/register/, with the licence in force.</summary>
public class RegisterTests
{
    /// <summary>Fills in and submits the register form. Tried again when the insert lost a race for its new ID
    /// (AutoTransfer.AutoNewStrID is not atomic, and other tests register at the same time).</summary>
    static void Register(Browser b, string user, string pass = "pass1234")
    {
        for (int i = 0; i < 5; i++)
        {
            b.Get("register/Register.aspx");
            b.Post("btnSubmit", new()
            {
                ["TxtCustName"] = "实验中学", ["TxtContacts"] = "李老师", ["TxtQQ"] = "12345", ["TxtTelePhone"] = "02012345678",
                ["TxtEmail"] = "li@example.com", ["txtt_user"] = user, ["txtt_pass"] = pass, ["txtt_pass2"] = pass,
            });
            if (!b.Html.Contains("UNIQUE constraint failed")) return;
        }
    }

    /// <summary>Browser.Admin(), tried again when its registration lost the same race (the account then has no row).</summary>
    internal static Browser Admin()
    {
        for (int i = 0; ; i++)
        {
            var b = Browser.Admin();
            b.Get("Admin/index.aspx");
            if (!b.Html.Contains("登陆的账号无权限") || i == 4) return b;
        }
    }

    /// <summary>The admin list page holding the row of an account, walking the grid's pages.</summary>
    static string AdminRow(Browser b, string user)
    {
        b.Get("Admin/BS_Admin.aspx");
        for (int p = 2; ; p++)
        {
            var row = Regex.Matches(b.Html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Select(m => m.Value)
                .FirstOrDefault(r => r.Contains(">" + user + "<"));
            if (row != null || !b.Html.Contains("Page$" + p)) return row;
            var link = Regex.Match(b.Html, @"__doPostBack\((?:'|&#39;)([^'&]*)(?:'|&#39;),(?:'|&#39;)Page\$" + p + "(?:'|&#39;)");
            b.Post(null, new() { ["__EVENTTARGET"] = link.Groups[1].Value, ["__EVENTARGUMENT"] = "Page$" + p });
        }
    }

    static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLower();

    [Fact]
    public void RegisterCreatesTheAdminButStaysUnlicensed()
    {
        var user = Browser.Unique("reg");
        var b = new Browser();
        Register(b, user);
        Assert.EndsWith("/register/Register.aspx", b.Url);
        Assert.Contains("btnSubmit", b.Html);
        Assert.DoesNotContain("已完成授权注册", b.Html);

        var admin = Admin();
        var row = AdminRow(admin, user);
        Assert.NotNull(row);
        Assert.Contains("系统管理员", row);
        Assert.Contains(Md5("pass1234").Substring(0, 8), row);
    }

    [Fact]
    public void RegisterRefusesAnAccountNameAlreadyTaken()
    {
        var user = Browser.Unique("dup");
        Register(new Browser(), user);
        var b = new Browser();
        Register(b, user, "other567");
        Assert.Contains("alert('用户名已存在！');", b.Html);
    }

    [Fact]
    public void PasswordResetSetsTheNewPasswordAndShowsComplete()
    {
        var admin = Admin();
        var b = new Browser();
        b.Get("register/RPReply.aspx?UserID=" + admin.UserID);
        Assert.Contains("value=\"" + admin.UserID + "\"", b.Html);
        b.Post("btnUpdate", new() { ["txtt_pass"] = "newpass99", ["txtt_pass2"] = "newpass99" });
        Assert.EndsWith("/register/RPComplete.aspx", b.Url);
        Assert.Contains("密码重设成功", b.Html);
        Assert.Contains(Md5("newpass99").Substring(0, 8), AdminRow(admin, admin.UserID));
    }

    [Fact]
    public void PasswordResetRefusesMoreThan100Characters()
    {
        var admin = Admin();
        var b = new Browser();
        b.Get("register/RPReply.aspx?UserID=" + admin.UserID);
        var pass = new string('x', 101);
        b.Post("btnUpdate", new() { ["txtt_pass"] = pass, ["txtt_pass2"] = pass });
        Assert.Contains("密码最多只能填写100个字符！当前101字符", b.Html);
        Assert.Contains(Md5("pass1234").Substring(0, 8), AdminRow(admin, admin.UserID));
    }
}
