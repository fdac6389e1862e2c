using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Galsalor.Tests;

/// <summary>The base rows, a teacher (signed in) and the students every course test uses, made once for the class.</summary>
public sealed class CourseWorld
{
    public const string Password = "pw123456";
    public readonly Browser Admin = Browser.Admin(), Tea = new();
    public readonly People.Cls Cls;
    public readonly string Term = Browser.Unique("学期"), Place = Browser.Unique("教室"), Rank = Browser.Unique("优"), SubName;
    public readonly string TeaID = Browser.Unique("t"), TeaName = Browser.Unique("开课老师");
    int slot;

    public CourseWorld()
    {
        var b = Admin;
        Cls = People.MakeClass(b);
        SubName = People.MakeSubName(b);
        foreach (var (page, box, ok) in new[] { ("BS_SchTime", Term, "添加学期成功"), ("BS_SchPlace", Place, "添加上课地点成功"), ("BS_Rank", Rank, "添加等级成功") })
        {
            b.Get("Admin/" + page + ".aspx");
            b.Post("Button1");
            var set = new Dictionary<string, string> { ["TxtSubName"] = box, ["DDLState"] = "Y" };
            if (page != "BS_SchTime") set["TxtComment"] = "测试";
            b.Post("BT_Add", set);
            b.Has($"{ok}[{box}]");
        }
        People.AddTeacher(b, TeaID, TeaName, Password);
        SignIn(Tea, TeaID, "Tea");
    }

    public static Browser SignIn(Browser b, string user, string type)
    {
        b.Get("Login.aspx");
        b.Post("BT_Login", new() { ["RBLUserType"] = type, ["TxtUserID"] = user, ["TxtPassWord"] = Password });
        return b;
    }

    /// <summary>The teacher opens a course of the class's grade at ReleaseSub (each in its own weekday slot); it waits for review.</summary>
    public string Open(string endType = "C")
    {
        var (title, n) = (Browser.Unique("课题"), slot++);
        const string f = "yyyy-MM-dd HH:mm:ss";
        Tea.Get("Teacher/ReleaseSub.aspx");
        var set = new Dictionary<string, string>
        {
            ["TxtSubTitle"] = title, ["DDLSubNameID"] = Tea.Opt("DDLSubNameID", SubName), ["DDLSchTimeID"] = Tea.Opt("DDLSchTimeID", Term),
            ["DDLPlaceID"] = Tea.Opt("DDLPlaceID", Place), ["TxtSubPeriod"] = "32", ["TxtStuQuantity"] = "30", ["DDLEndType"] = endType,
            ["TxtStuApplyS"] = DateTime.Now.AddDays(-1).ToString(f), ["TxtStuApplyE"] = DateTime.Now.AddDays(30).ToString(f),
            ["TxtExamDate"] = DateTime.Now.AddDays(60).ToString(f),
        };
        Tick(set, "CBLGrade", Cls.Grade);
        Tick(set, "CBLWeekDay" + (n % 7 + 1), "第" + (n / 7 + 1) + "节");
        Tea.Post("BT_Add", set);
        Tea.Has($"添加我的选课成功[{SubName}]");
        return title;
    }

    void Tick(Dictionary<string, string> set, string list, string text)
    {
        var m = Regex.Match(Tea.Html, "name=\"([^\"]*\\$" + list + "\\$\\d+)\"(?: value=\"([^\"]*)\")?[^>]*>\\s*<label[^>]*>" + Regex.Escape(text) + "</label>");
        Assert.True(m.Success, $"no box {text} in {list}");
        set[WebUtility.HtmlDecode(m.Groups[1].Value)] = m.Groups[2].Success ? m.Groups[2].Value : "on";
    }

    /// <summary>Release lists the courses of the world's course name.</summary>
    public Browser Release()
    {
        Admin.Get("Admin/Release.aspx");
        Admin.Post("BtSearch", new() { ["TxtSearchUser"] = SubName });
        return Admin;
    }

    /// <summary>Opens the course's detail from Release (its box ticked, 课程明细); the course ID.</summary>
    public string Detail(string title)
    {
        Release().Post("BtMenuEdit", new() { [Box(Admin, title)] = "on" });
        Assert.Contains("/Admin/ViewSub.aspx?ID=", Admin.Url);
        return Regex.Match(Admin.Url, @"ID=(\w+)").Groups[1].Value;
    }

    public static string Box(Browser b, string text) => In(b, text, "CheckSelect");

    /// <summary>Presses the export button: the answer must be an Excel attachment; its text (UTF-8, though the
    /// header names GB2312, AutoTransfer.cs:241, which the browser's own decoding refuses).</summary>
    public static string Download(Browser b, string button)
    {
        try { b.Post(button); } catch (AggregateException) { }
        Assert.Equal("application/ms-excel", b.Response.Content.Headers.ContentType.MediaType);
        Assert.Equal("attachment", b.Response.Content.Headers.ContentDisposition.DispositionType);
        return System.Text.Encoding.UTF8.GetString(b.Response.Content.ReadAsByteArrayAsync().Result);
    }

    /// <summary>The full name of the control id in the grid row showing text.</summary>
    public static string In(Browser b, string text, string id) => Regex.Match(b.RowHtml(text), "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;

    /// <summary>Approves the course at ~/Admin/ViewSub.aspx; the course ID.</summary>
    public string Approve(string title)
    {
        var id = Detail(title);
        Admin.Post("BT_Save", new() { ["DDLState"] = "Y" });
        Admin.Has("修改选课状态成功[已核准]");
        return id;
    }

    /// <summary>A new student of the class who applies for the courses at Student/ViewSub.aspx; the teacher approves each application.</summary>
    public People.Stu Enrolled(params string[] courseIds)
    {
        var s = People.AddStudent(Admin, Cls, Password);
        var stu = SignIn(new Browser(), s.UserID, "Stu");
        foreach (var id in courseIds)
        {
            stu.Get("Student/ViewSub.aspx?ID=" + id);
            stu.Post("BT_Add");
            stu.Has($"申请课程成功[{SubName}]");
            Tea.Get("Teacher/ApplyStu.aspx?ID=" + id);
            Tea.Post("BtMenuMan", new() { [Box(Tea, s.Name)] = "on", ["DDLState"] = "Y" });
            Tea.Has("成功");
        }
        return s;
    }
}

/// <summary>Admin course review and scores (issue 8), and the teacher-with-course rule of issue 7.</summary>
public class CourseAdminTests : IClassFixture<CourseWorld>
{
    readonly CourseWorld w;
    public CourseAdminTests(CourseWorld w) => this.w = w;

    [Fact]
    public void ReleaseListsChangesStateAndDeletesCourses()
    {
        var title = w.Open();
        var b = w.Admin;
        b.Get("Admin/Release.aspx");
        b.Post("BtSearch", new() { ["DDLSchTimeID"] = b.Opt("DDLSchTimeID", w.Term) });
        Assert.Contains("未审核", b.RowHtml(title));
        Assert.Contains(w.TeaName, b.RowHtml(title));

        w.Release().Cmd("Edit$" + b.Row(title));
        b.Cmd("Update$" + b.Row(title), new() { ["DDLState"] = "Y" });
        b.Has("核准请点开课程明细进行操作");
        w.Release().Cmd("Edit$" + b.Row(title));
        b.Cmd("Update$" + b.Row(title), new() { ["DDLState"] = "E" });
        b.Has($"修改选课状态成功[{w.SubName}]");
        Assert.Contains("审核不过", b.RowHtml(title));

        b.Post("BtMenuDel", new() { [CourseWorld.Box(b, title)] = "on" });
        b.Has("删除[1]笔数据成功");
        Assert.DoesNotContain(title, w.Release().Html);
    }

    [Fact]
    public void ViewSubApprovesTheCourseAndReleaseShowsItApprovedAndWillNotDeleteIt()
    {
        var title = w.Open();
        var id = w.Detail(title);
        var b = w.Admin;
        b.Has(title).Has(w.TeaName).Has(w.Term).Has("未审核");
        b.Post("BT_Save", new() { ["DDLState"] = "Y" });
        b.Has("修改选课状态成功[已核准]");

        Assert.Contains("已核准", w.Release().RowHtml(title));
        b.Post("BtMenuDel", new() { [CourseWorld.Box(b, title)] = "on" });
        b.Has("笔数据已审核通过,不允许删除");
        Assert.Contains("已核准", w.Release().RowHtml(title));

        var gone = w.Open();
        var goneId = w.Detail(gone);
        w.Release().Post("BtMenuDel", new() { [CourseWorld.Box(b, gone)] = "on" });
        b.Has("删除[1]笔数据成功");
        b.Get("Admin/ViewSub.aspx?ID=" + goneId);
        b.Post("BT_Save", new() { ["DDLState"] = "Y" });
        b.Has("状态为已删除的资料,不允许修改");
        b.Get("Admin/ViewSub.aspx?ID=" + id);
        b.Has("已核准");
    }

    [Fact]
    public void TeacherWithACourseIsNotDeleted()
    {
        w.Open();
        var b = w.Admin;
        b.Get("Admin/Teacher.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = w.TeaName });
        b.Post("BtMenuDel", new() { ["CheckSelect"] = "on" });
        b.Has("删除老师失败[ID:").Has("],其下有选课");
    }

    [Fact]
    public void StudentWithAnApplicationIsNotDeleted()
    {
        var s = w.Enrolled(w.Approve(w.Open()));
        var b = w.Admin;
        b.Get("Admin/Student.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = s.Number });
        b.Post("BtMenuDel", new() { ["CheckSelect"] = "on" });
        b.Has("删除学生失败[ID:").Has("],其下有选课");
    }

    [Fact]
    public void CreditScoresAreEnteredSavedAndExported()
    {
        var (credit, rank) = (w.Approve(w.Open("C")), w.Approve(w.Open("R")));
        var s = w.Enrolled(credit, rank);
        var b = w.Admin;
        b.Get("Admin/StudentScore.aspx");
        b.Post(null, new() { ["DDLGrade"] = w.Cls.GradeID }, "DDLGrade");
        var pick = new Dictionary<string, string> { ["DDLSchTimeID"] = b.Opt("DDLSchTimeID", w.Term), ["DDLClass"] = w.Cls.ClassID, ["DDLSubName"] = b.Opt("DDLSubName", w.SubName) };
        b.Post("BtMenuList", pick);
        b.Has(s.Name).Has(s.Number);

        b.Post("BtMenuEdit");
        var (box, score) = (CourseWorld.Box(b, s.Number), CourseWorld.In(b, s.Number, "TxtScore"));
        b.Post("BtMenuMan", new() { [box] = "on", [score] = "1000" });
        b.Has("笔数据异常,数字太大");
        b.Post("BtMenuMan", new() { [box] = "on", [score] = "95" });
        b.Has($"操作[{w.Cls.Class}]的[1]笔数据成功");
        Assert.Contains(">95<", b.RowHtml(s.Number));

        b.Post("BtSearch", new() { ["TxtSearchUser"] = s.Name });
        b.Has("当前共有资料数：2");
        b.Post("BtMenuMan", new() { ["CheckSelect"] = "on" });
        b.Has("非编辑模式,不允许保存");

        var xls = CourseWorld.Download(b, "BtExport");
        Assert.Contains(Uri.EscapeDataString(w.Cls.Class + ".xls").ToLower(), b.Response.Content.Headers.ContentDisposition.ToString().ToLower());
        Assert.Contains(s.Name, xls);
        Assert.Contains(">95<", xls);
    }

    [Fact]
    public void RankScoresArePickedFromTheRankList()
    {
        var course = w.Approve(w.Open("R"));
        var s = w.Enrolled(course);
        var b = w.Admin;
        b.Get("Admin/StudentScore.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = s.Name });
        b.Has("当前共有资料数：1");
        b.Post("BtMenuEdit");
        b.Post("BtMenuMan", new() { ["CheckSelect"] = "on", ["DDLScore"] = w.Rank });
        b.Has("笔数据成功");
        Assert.Contains(w.Rank, b.RowHtml(s.Number));
    }

    [Fact]
    public void ScoreExportListsEnrolledScoresOrStudentsMissingARequiredCourse()
    {
        var course = w.Approve(w.Open());
        var (s, missing) = (w.Enrolled(course), People.AddStudent(w.Admin, w.Cls));
        var b = w.Admin;
        b.Get("Admin/StudentScoreExcel.aspx");
        var pick = new Dictionary<string, string> { ["DDLSchTimeID"] = b.Opt("DDLSchTimeID", w.Term), ["DDLGrade"] = w.Cls.GradeID };
        b.Post("BtSearch", pick);
        b.Has(missing.Name).Has(w.SubName);
        Assert.DoesNotContain(s.Name, b.Html);

        pick["CheckBoxFlag"] = "on";
        b.Post("BtSearch", pick);
        b.Has(s.Name).Has(w.Place).Has(w.TeaName);
        Assert.DoesNotContain(missing.Name, b.Html);
        var xls = CourseWorld.Download(b, "BtExport");
        Assert.Contains(Uri.EscapeDataString(w.Cls.Grade + ".xls").ToLower(), b.Response.Content.Headers.ContentDisposition.ToString().ToLower());
        Assert.Contains(s.Name, xls);
    }
}
