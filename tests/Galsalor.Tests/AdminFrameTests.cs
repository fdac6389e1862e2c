/*
 * Drives the admin pages through Browser and asserts on the returned HTML or on the message that
 * Msg reads. The pages covered are the dashboard, the session guard, admin accounts, the admin's
 * own profile, registration info, settings and notices. Most tests start from Browser.Admin(); the
 * settings tests use the shared Fixtures.Admin, reached through Fixtures.SetConfig. Rows are found
 * by a key text through Row, RowHtml, Click, TextBox and Box, so tests that add rows build that
 * key with Browser.Unique. The helpers AddAdmin and AddNotice always load the page first, then
 * post Button1, then BT_Add with the field values, and the tests depend on that order.
 */
using Xunit;

namespace Galsalor.Tests;

/// <summary>The admin frame: master, dashboard, admin accounts, own profile, registration info, settings, notices.</summary>
public class AdminFrameTests
{
    // ---------------------------------------------------------------- master and dashboard

    [Fact]
    public void DashboardShowsTheAdminInTheFrame()
    {
        var b = Browser.Admin();
        b.Get("Admin/index.aspx");
        // The id pattern allows any prefix before the label name, since ASP.NET prefixes control
        // ids with the ids of their containers.
        Assert.Matches("id=\"[^\"]*LabUserID\">" + b.UserID + "<", b.Html);
        Assert.Matches("id=\"[^\"]*LabUserName\">系统管理员<", b.Html);
        Assert.Matches("id=\"[^\"]*_UserName\">系统管理员<", b.Html);
        // Each dashboard counter must hold only digits; the test does not check the values
        // themselves.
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
        // A fresh Browser has no admin login, so the page answers with the timeout alert instead
        // of the frame.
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
        var b = Browser.Admin();
        var user = Browser.Unique("new");
        AddAdmin(b, user);
        Assert.Equal("添加管理员账号成功[" + user + "]", b.Msg());
        // Button2 posts back to the list, where the new account's row must carry the name given to
        // AddAdmin.
        Assert.Contains(">王管理<", b.Post("Button2").RowHtml(user));
    }

    [Fact]
    public void BsAdminEditsAndDeletesAnAccountInTheGrid()
    {
        var b = Browser.Admin();
        var user = Browser.Unique("edt");
        AddAdmin(b, user);
        b.Get("Admin/BS_Admin.aspx").Click(user, "编辑");
        // The grid's edit box for the row is named through TextBox(user); DDLState is posted
        // alongside it.
        b.Click(user, "更新", new() { [b.TextBox(user)] = "赵管理", ["DDLState"] = "N" });
        Assert.Equal("编辑管理员账号成功[" + user + "]", b.Msg());
        var row = b.RowHtml(user);
        Assert.Contains(">赵管理<", row);
        Assert.Contains(">N<", row);

        // Only the start of the message is compared, because the text that follows it is not fixed
        // by this test.
        Assert.StartsWith("刪除一个管理员账号成功", b.Click(user, "删除").Msg());
        // Row gives -1 when no row has that key, so this proves the account is gone from a freshly
        // loaded list.
        Assert.Equal(-1, b.Get("Admin/BS_Admin.aspx").Row(user));
    }

    [Fact]
    public void BsAdminRefusesADuplicateOrMissingAccount()
    {
        var b = Browser.Admin();
        // The session's own UserID already exists, so adding it must be refused; the empty id then
        // hits the required-field check.
        AddAdmin(b, b.UserID);
        Assert.Equal("管理员账号[" + b.UserID + "]已存在，不允許添加", b.Msg());
        AddAdmin(b, "");
        Assert.Equal("请输入管理员账号", b.Msg());
    }

    // ---------------------------------------------------------------- own profile, registration info

    [Fact]
    public void SettingChangesTheAdminsOwnName()
    {
        var b = Browser.Admin();
        b.Get("Admin/Setting.aspx");
        Assert.Contains("value=\"" + b.UserID + "\"", b.Html);
        // An empty TxtPassWord is posted with the new name, and the new name must then show in the
        // frame's label.
        b.Post("BT_Add", new() { ["TxtUserName"] = "钱校长", ["TxtPassWord"] = "" });
        Assert.Equal("设置个人资料成功", b.Msg());
        b.Get("Admin/index.aspx");
        Assert.Matches("id=\"[^\"]*LabUserName\">钱校长<", b.Html);
    }

    [Fact]
    public void RegInfoOpensWithItsFieldsEmptyWithoutALicence()
    {
        var b = Browser.Admin();
        b.Get("Admin/RegInfo.aspx");
        foreach (var lab in new[] { "LabMsg", "LabCustName", "LabDomainName", "LabMAC", "LabIPName", "LabHID", "LabMACCode", "LabAddTime", "LabEndTime", "LabContacts", "LabQQ", "LabTelePhone", "LabEmail" })
            Assert.Matches("id=\"[^\"]*" + lab + "\"></span>", b.Html);
    }

    // ---------------------------------------------------------------- settings

    [Fact]
    public void BsConfigSavesASettingValue()
    {
        // SetConfig returns the previous value, which is put back at the end so other tests see
        // the setting as before.
        var old = Fixtures.SetConfig("A020", "3");
        Assert.Equal("编辑设置成功[学生选课数值设定A020]", Fixtures.Admin.Msg());
        Assert.Contains(">3<", Fixtures.Admin.RowHtml("A020"));
        Fixtures.SetConfig("A020", old);
    }

    [Fact]
    public void BsConfigRefusesAValueOutOfItsRange()
    {
        var b = Fixtures.Admin;
        Fixtures.SetConfig("C011", "60");
        Assert.Equal("[每页显示资料笔数]的设定值必须在5~50之间", b.Msg());
        Fixtures.SetConfig("C010", "5");
        Assert.Equal("[系统显示设定C010]设定值范围1~4", b.Msg());
        // C011 still shows 10, so the refused 60 was not stored; the C010 check shows each setting
        // has its own range.
        Assert.Contains(">10<", b.Get("Admin/BS_Config.aspx").RowHtml("C011"));
    }

    // ---------------------------------------------------------------- notices

    static void AddNotice(Browser b, string title, string body = "<p>本周五<b>选课</b>开始</p>")
    {
        b.Get("Admin/BS_Notice.aspx");
        b.Post("Button1");
        b.Post("BT_Add", new() { ["TxtNoTitle"] = title, ["DDLState"] = "Y", ["TxtEditor"] = body });
    }

    [Fact]
    public void BsNoticePublishesAnHtmlNoticeShownInTheList()
    {
        var b = Browser.Admin();
        var title = Browser.Unique("公告");
        AddNotice(b, title);
        Assert.Equal("添加公告成功[" + title + "]", b.Msg());
        var row = b.Post("Button2").RowHtml(title);
        Assert.Contains(">" + b.UserID + "<", row);
        Assert.Contains(">Y<", row);
    }

    [Fact]
    public void BsNoticeEditsInTheGridAndInTheEditPanel()
    {
        var b = Browser.Admin();
        var title = Browser.Unique("通知");
        AddNotice(b, title);
        var renamed = title + "改";
        b.Get("Admin/BS_Notice.aspx").Click(title, "编辑").Click(title, "更新", new() { ["TxtNoTitle"] = renamed, ["DDLState"] = "N" });
        Assert.Equal("编辑公告成功[" + renamed + "]", b.Msg());
        Assert.Contains(">N<", b.RowHtml(renamed));

        b.Post("BtMenuEdit", new() { [b.Box(renamed)] = "on" });
        Assert.Contains("value=\"" + renamed + "\"", b.Html);
        // The edit panel shows the body HTML-encoded, which proves the tags were stored as posted.
        Assert.Contains("&lt;b&gt;选课&lt;/b&gt;", b.Html);
        b.Post("BT_Edit", new() { ["TxtEditorEdit"] = "<p>改到<i>下周一</i></p>", ["DDLState_Edit"] = "Y" });
        Assert.Equal("编辑公告成功[" + renamed + "]", b.Msg());
        b.Get("Admin/BS_Notice.aspx");
        b.Post("BtMenuEdit", new() { [b.Box(renamed)] = "on" });
        Assert.Contains("&lt;i&gt;下周一&lt;/i&gt;", b.Html);
    }

    [Fact]
    public void BsNoticeDeletesOneOrSeveral()
    {
        var b = Browser.Admin();
        var t1 = Browser.Unique("删一"); var t2 = Browser.Unique("删二"); var t3 = Browser.Unique("删三");
        AddNotice(b, t1); AddNotice(b, t2); AddNotice(b, t3);
        Assert.StartsWith("刪除一个公告成功", b.Get("Admin/BS_Notice.aspx").Click(t1, "删除").Msg());
        Assert.Equal(-1, b.Row(t1));
        // Ticking two check boxes and posting BtMenuDel must delete both rows in one request,
        // reported as a count of 2.
        b.Post("BtMenuDel", new() { [b.Box(t2)] = "on", [b.Box(t3)] = "on" });
        Assert.Equal("删除[2]笔数据成功", b.Msg());
        Assert.Equal(-1, b.Row(t2));
        Assert.Equal(-1, b.Row(t3));
    }

    [Fact]
    public void BsNoticeRefusesATitleOver50Characters()
    {
        var b = Browser.Admin();
        // Fifty-one characters is one over the limit that the expected message names.
        AddNotice(b, new string('标', 51));
        Assert.Equal("标题不得大于50字", b.Msg());
    }
}
