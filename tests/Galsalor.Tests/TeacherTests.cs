using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Galsalor.Tests;

/// <summary>The teacher and student sign-in and the teacher area (issue 9).</summary>
public class TeacherTests
{
    static string Msg(Browser b) => TeaStu.Msg(b);

    // ------------------------------------------------------------ the pages' jobs

    [Fact]
    public void SignInRefusesAWrongPasswordAndOpensTheTeacherHome()
    {
        var (tea, _) = TeaStu.NewTeacher();
        var b = TeaStu.SignIn(tea, "wrongpass", teacher: true);
        Assert.Equal("账号或密码错误", Msg(b));
        Assert.EndsWith("/Login.aspx", b.Url);

        b = TeaStu.SignIn(tea, TeaStu.Password, teacher: true);
        Assert.EndsWith("/Teacher/Index.aspx", b.Url);
        Assert.Matches("id=\"[^\"]*LabUserID\">" + tea + "<", b.Html);
    }

    [Fact]
    public void ATeacherPageOpenedWithoutSigningInSendsToTheSignIn()
    {
        var b = new Browser();
        b.Get("Teacher/ModifySub.aspx");
        Assert.Contains("老师登录已超时", b.Html);
        Assert.Contains("location.href='/Login.aspx'", b.Html);
        Assert.DoesNotContain("GridView1", b.Html);
    }

    [Fact]
    public void IndexShowsProfileAndCourseCountsPerTerm()
    {
        var (tea, name) = TeaStu.NewTeacher();
        var b = TeaStu.SignIn(tea, TeaStu.Password, teacher: true);
        var term = TeaStu.NewTerm();
        TeaStu.Release(b, new Course(term, Browser.Unique("课")));
        b.Get("Teacher/Index.aspx");
        Assert.Matches("id=\"[^\"]*LabTeaName\">" + name + "<", b.Html);
        Assert.Matches("id=\"[^\"]*LabBSTeaName\">我不是班主任<", b.Html);
        Assert.Contains(term + ", 未审核:1;", b.Html);
    }

    [Fact]
    public void TeaSettingSavesTheProfileAndPassword()
    {
        var (tea, _) = TeaStu.NewTeacher();
        var b = TeaStu.SignIn(tea, TeaStu.Password, teacher: true);
        b.Get("Teacher/TeaSetting.aspx");
        b.Post("BT_Edit", new() { ["TxtUserName"] = "李新名", ["TxtPassword"] = "newpass9", ["TxtPosition"] = "教研组长" });
        Assert.Equal("设置个人资料成功", Msg(b));
        b = TeaStu.SignIn(tea, "newpass9", teacher: true);
        Assert.Matches("id=\"[^\"]*LabPosition\">教研组长<", b.Html);
        Assert.Matches("id=\"[^\"]*_UserName\">李新名<", b.Html);
    }

    [Fact]
    public void ReleaseSubAddsACourseWaitingForApproval()
    {
        var (tea, _) = TeaStu.NewTeacher();
        var b = TeaStu.SignIn(tea, TeaStu.Password, teacher: true);
        var c = new Course(TeaStu.NewTerm(), Browser.Unique("课"));
        Assert.Equal("添加我的选课成功[" + TeaStu.SubName + "]", TeaStu.Release(b, c));
        b.Get("Teacher/ModifySub.aspx");
        var row = TeaStu.RowHtml(b, c.Title);
        Assert.Contains(">未审核<", row);
        Assert.Contains(">" + c.Term + "<", row);
    }

    [Fact]
    public void ModifySubEditsTheStateFromTheCurrentOneAndDeletesTheChecked()
    {
        var (tea, _) = TeaStu.NewTeacher();
        var b = TeaStu.SignIn(tea, TeaStu.Password, teacher: true);
        var term = TeaStu.NewTerm();
        var (kept, dropped) = (new Course(term, Browser.Unique("课")), new Course(term, Browser.Unique("课")) { Slots = new[] { "2:1" } });
        TeaStu.Release(b, kept);
        TeaStu.Release(b, dropped);

        b.Get("Teacher/ModifySub.aspx");
        TeaStu.Click(b, kept.Title, "编辑");
        Assert.Matches("<option selected=\"selected\" value=\"N\">未审核</option>", b.Html);
        TeaStu.Click(b, kept.Title, "更新", new() { ["DDLState"] = "Y" });
        Assert.Equal("修改选课状态成功[" + kept.Title + "]", Msg(b));
        Assert.Contains(">已核准<", TeaStu.RowHtml(b, kept.Title));

        b.Post("BtMenuDel", new() { [TeaStu.CheckBox(b, dropped.Title)] = "on" });
        Assert.Equal("删除[1]笔数据成功", Msg(b));
        Assert.Contains(">已删除<", TeaStu.RowHtml(b, dropped.Title));
        Assert.Contains("ShowSub.aspx?ID=" + TeaStu.CourseId(b, kept.Title), b.Html);
        Assert.Contains("ApplyStu.aspx?ID=" + TeaStu.CourseId(b, kept.Title), b.Html);
    }

    [Fact]
    public void ShowSubSavesAnUnapprovedCourse()
    {
        var (tea, name) = TeaStu.NewTeacher();
        var b = TeaStu.SignIn(tea, TeaStu.Password, teacher: true);
        var c = new Course(TeaStu.NewTerm(), Browser.Unique("课"));
        TeaStu.Release(b, c);
        b.Get("Teacher/ModifySub.aspx");
        b.Get("Teacher/ShowSub.aspx?ID=" + TeaStu.CourseId(b, c.Title));
        Assert.Equal("当前浏览课程[" + TeaStu.SubName + "]", Msg(b));
        Assert.Contains("value=\"" + name + "\"", b.Html);
        b.Post("BT_Save", new() { ["TxtStuQuantity"] = "45", ["TxtComment"] = "改为45人" });
        Assert.Equal("保存课程修改成功[" + TeaStu.SubName + "]", Msg(b));
        b.Get("Teacher/ModifySub.aspx");
        Assert.Contains(">45<", TeaStu.RowHtml(b, c.Title));
    }

    [Fact]
    public void ApplyStuApprovesTheCheckedApplicants()
    {
        var (b, id) = TeaStu.TeacherWithApprovedCourse(new Course(TeaStu.NewTerm(), Browser.Unique("课")));
        var (stu, stuName) = TeaStu.NewStudent();
        Assert.StartsWith("申请课程成功", TeaStu.ApplyAtViewSub(TeaStu.SignIn(stu, TeaStu.Password, teacher: false), id));

        b.Get("Teacher/ApplyStu.aspx?ID=" + id);
        Assert.Contains(">未审核<", TeaStu.RowHtml(b, stuName));
        b.Post("BtMenuMan", new() { [TeaStu.CheckBox(b, stuName)] = "on", ["DDLState"] = "Y" });
        Assert.Equal("操作[1]笔数据状态改为[已核准]成功", Msg(b));
        Assert.Contains(">已核准<", TeaStu.RowHtml(b, stuName));
    }

    [Fact]
    public void EndSubListsFinishedCoursesWithTheirScoreLink()
    {
        var now = DateTime.Now;
        var c = new Course(TeaStu.NewTerm(), Browser.Unique("课")) { Start = now.AddDays(-30), End = now.AddDays(-20), Exam = now.AddDays(-10) };
        var open = new Course(c.Term, Browser.Unique("课")) { Slots = new[] { "3:3" } };
        var (b, id) = TeaStu.TeacherWithApprovedCourse(c, open);
        b.Get("Teacher/EndSub.aspx");
        Assert.Equal("当前共有资料数：1", Msg(b));
        Assert.Contains("ScoreStu.aspx?ID=" + id, TeaStu.RowHtml(b, c.Title));
    }

    [Fact]
    public void ScoreStuSavesTheCheckedScoresAndExportsThem()
    {
        var (b, id) = TeaStu.TeacherWithApprovedCourse(new Course(TeaStu.NewTerm(), Browser.Unique("课")));
        var (stu, stuName) = TeaStu.NewStudent();
        TeaStu.ApplyAtViewSub(TeaStu.SignIn(stu, TeaStu.Password, teacher: false), id);
        b.Get("Teacher/ApplyStu.aspx?ID=" + id);
        b.Post("BtMenuMan", new() { [TeaStu.CheckBox(b, stuName)] = "on", ["DDLState"] = "Y" });

        b.Get("Teacher/ScoreStu.aspx?ID=" + id);
        Assert.Equal("当前班级共有学生数：1", Msg(b));
        b.Post("Button1");
        b.Post("BtMenuMan", new() { [TeaStu.CheckBox(b, stuName)] = "on", ["TxtScore"] = "95" });
        Assert.Equal("操作的[1]笔数据成功", Msg(b));
        Assert.Matches("LabScore[^\"]*\">95<", b.Html);

        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance); // the export names GB2312, writes UTF-8
        b.Post("BtExport");
        Assert.Equal("application/ms-excel", b.Response.Content.Headers.ContentType?.MediaType);
        var sheet = System.Text.Encoding.UTF8.GetString(b.Response.Content.ReadAsByteArrayAsync().Result);
        Assert.Contains(">" + stuName + "<", sheet);
        Assert.Contains(">95<", sheet);
    }

    // ------------------------------------------------------------ the rules

    [Fact]
    public void ReleaseRefusesApplyEndBeforeStartAndAClashWithAnApprovedCourse()
    {
        var c = new Course(TeaStu.NewTerm(), Browser.Unique("课")) { Slots = new[] { "1:2", "4:5" } };
        var (b, _) = TeaStu.TeacherWithApprovedCourse(c);

        var now = DateTime.Now;
        var backwards = new Course(c.Term, Browser.Unique("课")) { Slots = new[] { "6:6" }, Start = now.AddDays(5), End = now.AddDays(1) };
        Assert.Equal("报名时间范围选择错误", TeaStu.Release(b, backwards));

        var clash = new Course(c.Term, Browser.Unique("课")) { Slots = new[] { "2:2", "4:5" } };
        Assert.Equal("选课资料与已有资料冲突(上课学期/地点),周4节次5", TeaStu.Release(b, clash));

        var elsewhere = new Course(c.Term, Browser.Unique("课")) { Slots = new[] { "4:5" }, Place = TeaStu.Place2 };
        Assert.StartsWith("添加我的选课成功", TeaStu.Release(b, elsewhere));
    }

    [Fact]
    public void EditingAnApprovedCourseIsRefused()
    {
        var (b, id) = TeaStu.TeacherWithApprovedCourse(new Course(TeaStu.NewTerm(), Browser.Unique("课")));
        b.Get("Teacher/ShowSub.aspx?ID=" + id);
        b.Post("BT_Save", new() { ["TxtStuQuantity"] = "99" });
        Assert.Equal("该课程已被核准,不允许修改", Msg(b));
    }
}

/// <summary>A course a teacher opens at ReleaseSub; slots are "weekday:period".</summary>
record Course(string Term, string Title)
{
    public string Place { get; init; } = TeaStu.Place;
    public string[] Grades { get; init; } = { TeaStu.Grade };
    public string[] Slots { get; init; } = { "1:1" };
    public DateTime Start { get; init; } = DateTime.Now.AddDays(-1);
    public DateTime End { get; init; } = DateTime.Now.AddDays(30);
    public DateTime Exam { get; init; } = DateTime.Now.AddDays(60);
    public string Quantity { get; init; } = "30";
    public string Sex { get; init; } = "2";
}

/// <summary>Shared by the teacher and student tests: base rows, accounts and settings made through the admin pages
/// (one admin session, used by one test at a time), the sign-in, and the steps of opening and approving a course.</summary>
static class TeaStu
{
    public const string Password = "pass1234";
    static readonly object Lock = new();
    static Browser admin;
    public static string Grade, Grade2, Class, Area, Place, Place2, SubName;

    /// <summary>Runs an admin step; the first one makes the base rows every course and student needs.</summary>
    static T AsAdmin<T>(Func<Browser, T> step)
    {
        lock (Lock)
        {
            if (admin == null)
            {
                var b = Browser.Admin();
                (Grade, Grade2, Class, Area) = (Browser.Unique("年级"), Browser.Unique("年级"), Browser.Unique("班"), Browser.Unique("校区"));
                (Place, Place2, SubName) = (Browser.Unique("教室"), Browser.Unique("教室"), Browser.Unique("课程"));
                string subject = Browser.Unique("领域"), type = Browser.Unique("类型");
                AddP(b, "BS_Grade", "TxtGradeName", Grade);
                AddP(b, "BS_Grade", "TxtGradeName", Grade2);
                AddP(b, "BS_SchArea", "TxtSchAreaName", Area);
                AddP(b, "BS_SchPlace", "TxtSubName", Place, comment: true);
                AddP(b, "BS_SchPlace", "TxtSubName", Place2, comment: true);
                AddP(b, "BS_Subject", "TxtSubName", subject, comment: true);
                AddP(b, "BS_SubType", "TxtSubName", type, comment: true);
                b.Get("Admin/BS_Class.aspx");
                b.Post("BtMenuAdd");
                b.Post("BT_Add", new() { ["DDLGradeName_Add"] = Option(b, "DDLGradeName_Add", Grade), ["TxtClassName_Add"] = Class, ["DDLState_Add"] = "Y" });
                Assert.Equal("添加班级名称成功[" + Class + "]", Msg(b));
                b.Get("Admin/BS_SubName.aspx");
                b.Post("BtMenuAdd");
                b.Post("BT_Add", new()
                {
                    ["TxtSubName_Add"] = SubName, ["DDLSubject_Add"] = Option(b, "DDLSubject_Add", subject),
                    ["DDLSubType_Add"] = Option(b, "DDLSubType_Add", type), ["DDLState_Add"] = "Y",
                });
                Assert.Equal("添加课程名称成功[" + SubName + "]", Msg(b));
                admin = b;
            }
            return step(admin);
        }
    }

    static void AddP(Browser b, string page, string box, string name, bool comment = false)
    {
        b.Get("Admin/" + page + ".aspx");
        b.Post("Button1");
        var set = new Dictionary<string, string> { [box] = name, ["DDLState"] = "Y" };
        if (comment) set["TxtComment"] = "测试";
        b.Post("BT_Add", set);
        Assert.Matches("^添加.*成功\\[" + name + "\\]$", Msg(b));
    }

    /// <summary>A new term (学期), its name.</summary>
    public static string NewTerm() => AsAdmin(b =>
    {
        var name = Browser.Unique("学期");
        AddP(b, "BS_SchTime", "TxtSubName", name);
        return name;
    });

    /// <summary>A new teacher account (password <see cref="Password"/>): UserID and name.</summary>
    public static (string, string) NewTeacher() => AsAdmin(b =>
    {
        var (id, name) = (Browser.Unique("tea"), "王" + Browser.Unique("师"));
        b.Get("Admin/Teacher.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_Add", new()
        {
            ["TxtUserID_Add"] = id, ["TxtUserName_Add"] = name, ["TxtPassword_ADD"] = Password,
            ["TxtIDCard_Add"] = Browser.Unique("id"), ["DDLState_Add"] = "Y",
        });
        Assert.Equal("添加老师账号成功[" + id + "," + name + "]", Msg(b));
        return (id, name);
    });

    /// <summary>A new student account in the class of <see cref="Grade"/> (sex 0 女, 1 男): UserID and name.</summary>
    public static (string, string) NewStudent(string sex = "1") => AsAdmin(b =>
    {
        var (id, name) = (Browser.Unique("stu"), "张" + Browser.Unique("生"));
        b.Get("Admin/Student.aspx");
        b.Post("BtMenuAdd");
        b.Post(null, new() { ["DDLGradeID_Add"] = Option(b, "DDLGradeID_Add", Grade) }, "DDLGradeID_Add");
        b.Post("BT_Add", new()
        {
            ["TxtUserID_Add"] = id, ["TxtStuNumber_Add"] = Browser.Unique("n"), ["TxtStuExamNumber_Add"] = Browser.Unique("e"),
            ["TxtIDCard_Add"] = Browser.Unique("id"), ["TxtStuName_Add"] = name, ["TxtPassword_ADD"] = Password,
            ["DDLStuSex_Add"] = sex, ["TxtStuAge_Add"] = "16", ["DDLSchAreaID_Add"] = Option(b, "DDLSchAreaID_Add", Area),
            ["DDLClassID_Add"] = Option(b, "DDLClassID_Add", Class), ["TxtStuFinishDate_Add"] = "2020-06-30", ["DDLState_Add"] = "Y",
        });
        Assert.Equal("添加学生账号成功[" + id + "," + name + "]", Msg(b));
        return (id, name);
    });

    /// <summary>Bars the student (found by name) from the course name <see cref="SubName"/> at BS_UnSignStu.</summary>
    public static void Bar(string student, string studentName) => AsAdmin(b =>
    {
        b.Get("Admin/BS_UnSignStu.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_FindStu", new() { ["TxtSearch"] = studentName });
        b.Post("BT_Add", new() { ["DDLStuName_Add"] = Option(b, "DDLStuName_Add", student + "-" + studentName), ["DDLSubName_Add"] = Option(b, "DDLSubName_Add", SubName) });
        Assert.StartsWith("添加禁选学生成功", Msg(b));
        return 0;
    });

    /// <summary>Sets a BS_Config value at the admin settings page; returns the value it had.</summary>
    public static string SetConfig(string code, string value) => AsAdmin(b =>
    {
        b.Get("Admin/BS_Config.aspx");
        Click(b, code, "编辑");
        var old = Regex.Match(b.Html, "<input[^>]*TxtConfigValueEdit\"[^>]*value=\"([^\"]*)\"|<input[^>]*value=\"([^\"]*)\"[^>]*TxtConfigValueEdit\"") is var m && m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
        Click(b, code, "更新", new() { ["TxtConfigValueEdit"] = value });
        Assert.StartsWith("编辑设置成功", Msg(b));
        return old;
    });

    /// <summary>Signs in at ~/Login.aspx as a teacher or a student.</summary>
    public static Browser SignIn(string user, string password, bool teacher)
    {
        var b = new Browser();
        b.Get("Login.aspx");
        b.Post("BT_Login", new() { ["RBLUserType"] = teacher ? "Tea" : "Stu", ["TxtUserID"] = user, ["TxtPassWord"] = password });
        return b;
    }

    /// <summary>Opens the course at ReleaseSub; returns the message.</summary>
    public static string Release(Browser tea, Course c)
    {
        tea.Get("Teacher/ReleaseSub.aspx");
        const string f = "yyyy-MM-dd HH:mm:ss";
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        var set = new Dictionary<string, string>
        {
            ["TxtSubTitle"] = c.Title, ["DDLSubNameID"] = Option(tea, "DDLSubNameID", SubName), ["DDLSchTimeID"] = Option(tea, "DDLSchTimeID", c.Term),
            ["DDLPlaceID"] = Option(tea, "DDLPlaceID", c.Place), ["TxtSubPeriod"] = "32", ["TxtStuQuantity"] = c.Quantity,
            ["TxtStuApplyS"] = c.Start.ToString(f, inv), ["TxtStuApplyE"] = c.End.ToString(f, inv), ["TxtExamDate"] = c.Exam.ToString(f, inv), ["DDLSexID"] = c.Sex,
        };
        foreach (var g in c.Grades) Tick(tea, set, "CBLGrade", g);
        foreach (var s in c.Slots) Tick(tea, set, "CBLWeekDay" + s.Split(':')[0], "第" + s.Split(':')[1] + "节");
        tea.Post("BT_Add", set);
        return Msg(tea);
    }

    /// <summary>A new teacher, signed in, who opens the courses and approves each at ModifySub; the first course's ID.</summary>
    public static (Browser, string) TeacherWithApprovedCourse(params Course[] courses)
    {
        var (tea, _) = NewTeacher();
        var b = SignIn(tea, Password, teacher: true);
        foreach (var c in courses)
        {
            Assert.StartsWith("添加我的选课成功", Release(b, c));
            b.Get("Teacher/ModifySub.aspx");
            Click(b, c.Title, "编辑");
            Click(b, c.Title, "更新", new() { ["DDLState"] = "Y" });
            Assert.StartsWith("修改选课状态成功", Msg(b));
        }
        return (b, CourseId(b, courses[0].Title));
    }

    /// <summary>The student applies at ViewSub.aspx?ID=; returns the message.</summary>
    public static string ApplyAtViewSub(Browser stu, string courseId)
    {
        stu.Get("Student/ViewSub.aspx?ID=" + courseId);
        stu.Post("BT_Add");
        return Msg(stu);
    }

    /// <summary>The course ID of the row holding the title, on the ModifySub list.</summary>
    public static string CourseId(Browser tea, string title) => Regex.Match(RowHtml(tea, title), @"ShowSub\.aspx\?ID=(\d+)").Groups[1].Value;

    public static string Msg(Browser b) =>
        WebUtility.HtmlDecode(Regex.Match(b.Html, "id=\"[^\"]*LabMsg\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);

    /// <summary>The value of the option showing text in the list named ...select.</summary>
    public static string Option(Browser b, string select, string text)
    {
        var list = Regex.Match(b.Html, "<select[^>]*name=\"[^\"]*" + select + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
        var m = Regex.Match(list, "<option[^>]*value=\"([^\"]*)\"[^>]*>" + Regex.Escape(text) + "</option>");
        return m.Success ? m.Groups[1].Value : throw new Exception("no option " + text + " in " + select + " on " + b.Url);
    }

    /// <summary>Ticks the check box labelled text in the CheckBoxList, as a browser posts it (name and value).</summary>
    static void Tick(Browser b, Dictionary<string, string> set, string list, string text)
    {
        var m = Regex.Match(b.Html, "name=\"([^\"]*\\$" + list + "\\$\\d+)\"(?: value=\"([^\"]*)\")?[^>]*>\\s*<label[^>]*>" + Regex.Escape(text) + "</label>");
        if (!m.Success) throw new Exception("no box " + text + " in " + list + " on " + b.Url);
        set[WebUtility.HtmlDecode(m.Groups[1].Value)] = m.Groups[2].Success ? m.Groups[2].Value : "on";
    }

    /// <summary>The data rows of GridView1 (the rows with cells), in order.</summary>
    static List<string> Rows(Browser b)
    {
        var grid = b.Html.Substring(b.Html.IndexOf("GridView1\""));
        return Regex.Matches(grid, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Select(m => WebUtility.HtmlDecode(m.Value))
            .TakeWhile(r => !r.Contains("<table")).Where(r => r.Contains("<td")).ToList();
    }

    /// <summary>The index of the grid row holding text.</summary>
    public static int Row(Browser b, string text)
    {
        var i = Rows(b).FindIndex(r => r.Contains(">" + text + "<"));
        return i >= 0 ? i : throw new Exception("no row " + text + " on " + b.Url + "\n" + b.Html);
    }

    public static string RowHtml(Browser b, string text) => Rows(b)[Row(b, text)];

    /// <summary>The full name of the CheckSelect box in the grid row holding text.</summary>
    public static string CheckBox(Browser b, string text) => Regex.Match(RowHtml(b, text), "name=\"([^\"]*CheckSelect)\"").Groups[1].Value;

    /// <summary>Clicks the link showing text (Edit, Update, Delete...) in the grid row holding rowText, as its __doPostBack does.</summary>
    public static void Click(Browser b, string rowText, string link, Dictionary<string, string> set = null)
    {
        var m = Regex.Match(RowHtml(b, rowText), @"__doPostBack\('([^']*)','([^']*)'\)""[^>]*>" + Regex.Escape(link) + "</a>");
        if (!m.Success) throw new Exception("no link " + link + " in the row of " + rowText + " on " + b.Url);
        set ??= new();
        set["__EVENTTARGET"] = m.Groups[1].Value;
        set["__EVENTARGUMENT"] = m.Groups[2].Value;
        b.Post(null, set);
    }
}
