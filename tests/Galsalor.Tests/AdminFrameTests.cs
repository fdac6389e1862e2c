using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Galsalor.Tests;

/// <summary>The admin frame: master, dashboard, admin accounts, own profile, registration info, settings, notices.</summary>
public class AdminFrameTests
{
    /// <summary>The grid row (its &lt;tr&gt;) holding a cell or link with exactly this text, or null.</summary>
    static string Row(Browser b, string text) =>
        Regex.Matches(b.Html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Select(m => m.Value)
            .FirstOrDefault(r => r.Contains(">" + text + "<") || r.Contains("value=\"" + text + "\""));

    static readonly Regex Link = new(@"__doPostBack\((?:'|&#39;)([^'&]*)(?:'|&#39;),(?:'|&#39;)([^'&]*)(?:'|&#39;)\)""[^>]*>([^<]*)</a>");

    /// <summary>Clicks the postback link shown by text or argument (grid 编辑/更新/删除, Page$n) in part of the page, as a browser does.</summary>
    static void Click(Browser b, string part, string text, Dictionary<string, string> set = null)
    {
        var m = Link.Matches(part).First(x => x.Groups[3].Value == text || x.Groups[2].Value == text);
        set ??= new();
        set["__EVENTTARGET"] = m.Groups[1].Value;
        set["__EVENTARGUMENT"] = m.Groups[2].Value;
        b.Post(null, set);
    }

    /// <summary>Walks the grid's pages until the row holding text shows; the row or null.</summary>
    static string FindRow(Browser b, string text)
    {
        for (int p = 2; ; p++)
        {
            var row = Row(b, text);
            if (row != null || !b.Html.Contains("Page$" + p)) return row;
            Click(b, b.Html, "Page$" + p);
        }
    }

    /// <summary>The full name of the text input in a grid row.</summary>
    static string TextBox(string row) =>
        WebUtility.HtmlDecode(Regex.Match(Regex.Match(row, "<input[^>]*type=\"text\"[^>]*>").Value, "name=\"([^\"]*)\"").Groups[1].Value);

    static string Msg(Browser b) => WebUtility.HtmlDecode(Regex.Match(b.Html, "id=\"[^\"]*LabMsg\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);

    // ---------------------------------------------------------------- master and dashboard

    [Fact]
    public void DashboardShowsTheAdminInTheFrame()
    {
        var b = RegisterTests.Admin();
        b.Get("Admin/index.aspx");
        Assert.Matches("id=\"[^\"]*LabUserID\">" + b.UserID + "<", b.Html);
        Assert.Matches("id=\"[^\"]*LabUserName\">系统管理员<", b.Html);
        Assert.Matches("id=\"[^\"]*_UserName\">系统管理员<", b.Html);
        foreach (var lab in new[] { "LabStudent", "LabClass", "LabSchPlace", "LabTeaMapSub", "LabTeacher", "LabUnSignStu", "LabStuMapSub", "LabSubName" })
            Assert.Matches("id=\"[^\"]*" + lab + "\">\\d+<", b.Html);
        Assert.Contains("25175选课系统", b.Html);
        Assert.Contains("function ChangeMsgClass", b.Html);
        foreach (var page in new[] { "BS_Admin.aspx", "Setting.aspx", "RegInfo.aspx", "BS_Config.aspx", "BS_Notice.aspx", "AdminLoginOut.aspx" })
            Assert.Contains("href=\"" + page + "\"", b.Html);
    }

    [Fact]
    public void AdminPagesNeedTheAdminSession()
    {
        var b = new Browser();
        b.Get("Admin/index.aspx");
        Assert.Contains("alert('管理登录已超时')", b.Html);
    }

    // ---------------------------------------------------------------- administrator accounts

    static void AddAdmin(Browser b, string user, string name = "王管理")
    {
        b.Get("Admin/BS_Admin.aspx");
        b.Post("Button1");
        b.Post("BT_Add", new() { ["TxtUserID"] = user, ["TxtUserName"] = name, ["TxtPassWord"] = "abc123", ["DDLState"] = "Y" });
    }

    [Fact]
    public void BsAdminAddsAnAccountShownInTheList()
    {
        var b = RegisterTests.Admin();
        var user = Browser.Unique("new");
        AddAdmin(b, user);
        Assert.Equal("添加管理员账号成功[" + user + "]", Msg(b));
        b.Post("Button2");
        Assert.Contains(">王管理<", FindRow(b, user));
    }

    [Fact]
    public void BsAdminEditsAndDeletesAnAccountInTheGrid()
    {
        var b = RegisterTests.Admin();
        var user = Browser.Unique("edt");
        AddAdmin(b, user);
        b.Get("Admin/BS_Admin.aspx");
        Click(b, FindRow(b, user), "编辑");
        var row = Row(b, user);
        Click(b, row, "更新", new() { [TextBox(row)] = "赵管理", ["DDLState"] = "N" });
        Assert.Equal("编辑管理员账号成功[" + user + "]", Msg(b));
        row = Row(b, user);
        Assert.Contains(">赵管理<", row);
        Assert.Contains(">N<", row);

        Click(b, row, "删除");
        Assert.StartsWith("刪除一个管理员账号成功", Msg(b));
        b.Get("Admin/BS_Admin.aspx");
        Assert.Null(FindRow(b, user));
    }

    [Fact]
    public void BsAdminRefusesADuplicateOrMissingAccount()
    {
        var b = RegisterTests.Admin();
        AddAdmin(b, b.UserID);
        Assert.Equal("管理员账号[" + b.UserID + "]已存在，不允許添加", Msg(b));
        AddAdmin(b, "");
        Assert.Equal("请输入管理员账号", Msg(b));
    }

    // ---------------------------------------------------------------- own profile, registration info

    [Fact]
    public void SettingChangesTheAdminsOwnName()
    {
        var b = RegisterTests.Admin();
        b.Get("Admin/Setting.aspx");
        Assert.Contains("value=\"" + b.UserID + "\"", b.Html);
        b.Post("BT_Add", new() { ["TxtUserName"] = "钱校长", ["TxtPassWord"] = "" });
        Assert.Equal("设置个人资料成功", Msg(b));
        b.Get("Admin/index.aspx");
        Assert.Matches("id=\"[^\"]*LabUserName\">钱校长<", b.Html);
    }

    [Fact]
    public void RegInfoOpensWithItsFieldsEmptyWithoutALicence()
    {
        var b = RegisterTests.Admin();
        b.Get("Admin/RegInfo.aspx");
        foreach (var lab in new[] { "LabMsg", "LabCustName", "LabDomainName", "LabMAC", "LabIPName", "LabHID", "LabMACCode", "LabAddTime", "LabEndTime", "LabContacts", "LabQQ", "LabTelePhone", "LabEmail" })
            Assert.Matches("id=\"[^\"]*" + lab + "\"></span>", b.Html);
    }

    // ---------------------------------------------------------------- settings

    static void EditConfig(Browser b, string code, string value)
    {
        b.Get("Admin/BS_Config.aspx");
        Click(b, Row(b, code), "编辑");
        Click(b, Row(b, code), "更新", new() { ["TxtConfigValueEdit"] = value });
    }

    [Fact]
    public void BsConfigSavesASettingValue()
    {
        var b = RegisterTests.Admin();
        EditConfig(b, "A020", "3");
        Assert.Equal("编辑设置成功[学生选课数值设定A020]", Msg(b));
        Assert.Contains(">3<", Row(b, "A020"));
    }

    [Fact]
    public void BsConfigRefusesAValueOutOfItsRange()
    {
        var b = RegisterTests.Admin();
        EditConfig(b, "C011", "60");
        Assert.Equal("[每页显示资料笔数]的设定值必须在5~50之间", Msg(b));
        EditConfig(b, "C010", "5");
        Assert.Equal("[系统显示设定C010]设定值范围1~4", Msg(b));
        b.Get("Admin/BS_Config.aspx");
        Assert.Contains(">10<", Row(b, "C011"));
    }

    // ---------------------------------------------------------------- notices

    static void AddNotice(Browser b, string title, string body = "<p>本周五<b>选课</b>开始</p>")
    {
        b.Get("Admin/BS_Notice.aspx");
        b.Post("Button1");
        b.Post("BT_Add", new() { ["TxtNoTitle"] = title, ["DDLState"] = "Y", ["TxtEditor"] = body });
    }

    /// <summary>Ticks the rows holding the titles and presses the button.</summary>
    static void Tick(Browser b, string button, params string[] titles) =>
        b.Post(button, titles.ToDictionary(t => WebUtility.HtmlDecode(Regex.Match(Row(b, t), "name=\"([^\"]*CheckSelect)\"").Groups[1].Value), t => "on"));

    [Fact]
    public void BsNoticePublishesAnHtmlNoticeShownInTheList()
    {
        var b = RegisterTests.Admin();
        var title = Browser.Unique("公告");
        AddNotice(b, title);
        Assert.Equal("添加公告成功[" + title + "]", Msg(b));
        b.Post("Button2");
        var row = Row(b, title);
        Assert.Contains(">" + b.UserID + "<", row);
        Assert.Contains(">Y<", row);
    }

    [Fact]
    public void BsNoticeEditsInTheGridAndInTheEditPanel()
    {
        var b = RegisterTests.Admin();
        var title = Browser.Unique("通知");
        AddNotice(b, title);
        b.Get("Admin/BS_Notice.aspx");
        Click(b, Row(b, title), "编辑");
        var renamed = title + "改";
        Click(b, Row(b, title), "更新", new() { ["TxtNoTitle"] = renamed, ["DDLState"] = "N" });
        Assert.Equal("编辑公告成功[" + renamed + "]", Msg(b));
        Assert.Contains(">N<", Row(b, renamed));

        Tick(b, "BtMenuEdit", renamed);
        Assert.Contains("value=\"" + renamed + "\"", b.Html);
        Assert.Contains("&lt;b&gt;选课&lt;/b&gt;", b.Html);
        b.Post("BT_Edit", new() { ["TxtEditorEdit"] = "<p>改到<i>下周一</i></p>", ["DDLState_Edit"] = "Y" });
        Assert.Equal("编辑公告成功[" + renamed + "]", Msg(b));
        b.Get("Admin/BS_Notice.aspx");
        Tick(b, "BtMenuEdit", renamed);
        Assert.Contains("&lt;i&gt;下周一&lt;/i&gt;", b.Html);
    }

    [Fact]
    public void BsNoticeDeletesOneOrSeveral()
    {
        var b = RegisterTests.Admin();
        var t1 = Browser.Unique("删一"); var t2 = Browser.Unique("删二"); var t3 = Browser.Unique("删三");
        AddNotice(b, t1); AddNotice(b, t2); AddNotice(b, t3);
        b.Get("Admin/BS_Notice.aspx");
        Click(b, Row(b, t1), "删除");
        Assert.StartsWith("刪除一个公告成功", Msg(b));
        Assert.Null(Row(b, t1));
        Tick(b, "BtMenuDel", t2, t3);
        Assert.Equal("删除[2]笔数据成功", Msg(b));
        Assert.Null(Row(b, t2));
        Assert.Null(Row(b, t3));
    }

    [Fact]
    public void BsNoticeRefusesATitleOver50Characters()
    {
        var b = RegisterTests.Admin();
        AddNotice(b, new string('标', 51));
        Assert.Equal("标题不得大于50字", Msg(b));
    }
}
