using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Galsalor.Tests;

/// <summary>The student area (issue 10): each page's job, then the rules applying rests on.</summary>
public class StudentTests
{
    static string Msg(Browser b) => TeaStu.Msg(b);

    static Browser NewStudentSignedIn(string sex = "1") => SignedIn(TeaStu.NewStudent(sex).Item1);
    static Browser SignedIn(string stu) => TeaStu.SignIn(stu, TeaStu.Password, teacher: false);

    // ------------------------------------------------------------ the pages' jobs

    [Fact]
    public void SignInOpensTheStudentHomeWithProfileAndApplications()
    {
        var (stu, name) = TeaStu.NewStudent();
        var (_, id) = TeaStu.TeacherWithApprovedCourse(new Course(TeaStu.NewTerm(), Browser.Unique("课")));
        Assert.Equal("账号或密码错误", Msg(TeaStu.SignIn(stu, TeaStu.Password, teacher: true)));
        var b = SignedIn(stu);
        TeaStu.ApplyAtViewSub(b, id);
        b.Get("Student/StuIndex.aspx");
        Assert.Matches("id=\"[^\"]*LabStuName\">" + name + "<", b.Html);
        Assert.Matches("id=\"[^\"]*LabClassName\">\\[" + TeaStu.Grade + "\\] " + TeaStu.Class + "<", b.Html);
        Assert.Matches("id=\"[^\"]*LabClassStatistics\">总数:\\d+ \\(男:\\d+; 女:\\d+; 保密:\\d+\\)<", b.Html);
        Assert.Contains(", 未审核:1;", b.Html);
    }

    [Fact]
    public void StuSettingSavesTheProfileAndPassword()
    {
        var (stu, _) = TeaStu.NewStudent();
        var b = SignedIn(stu);
        b.Get("Student/StuSetting.aspx");
        Assert.Contains("value=\"" + stu + "\"", b.Html);
        b.Post("BT_Edit", new() { ["TxtStuHobby"] = "篮球", ["TxtStuEmail"] = "stu@example.com", ["TxtPassword"] = "newpass9" });
        Assert.Equal("设置个人资料成功", Msg(b));
        b = TeaStu.SignIn(stu, "newpass9", teacher: false);
        Assert.EndsWith("/Student/StuIndex.aspx", b.Url);
        Assert.Matches("id=\"[^\"]*LabStuHobby\">篮球<", b.Html);
    }

    [Fact]
    public void ApplySubListsOpenCoursesShowsOneAndApplies()
    {
        var c = new Course(TeaStu.NewTerm(), Browser.Unique("课"));
        var (_, id) = TeaStu.TeacherWithApprovedCourse(c);
        var b = NewStudentSignedIn();
        b.Get("Student/ApplySub.aspx");
        var row = TeaStu.RowHtml(b, id);
        Assert.Contains("ViewSub.aspx?ID=" + id, row);
        b.Post(Regex.Match(row, "name=\"([^\"]*BtSubName)\"").Groups[1].Value);
        Assert.Equal("当前浏览课程[" + TeaStu.SubName + "]", Msg(b));
        Assert.Contains("value=\"" + c.Term + "\"", b.Html);
        b.Post("BT_Add");
        Assert.Equal("申请课程成功[" + TeaStu.SubName + "]", Msg(b));
    }

    [Fact]
    public void ViewSubShowsTheCourseAndAppliesOnceOnly()
    {
        var c = new Course(TeaStu.NewTerm(), Browser.Unique("课")) { Slots = new[] { "2:3" } };
        var (_, id) = TeaStu.TeacherWithApprovedCourse(c);
        var b = NewStudentSignedIn();
        b.Get("Student/ViewSub.aspx?ID=" + id);
        Assert.Matches("id=\"[^\"]*LabSubTitle\">" + c.Title + "<", b.Html);
        Assert.Matches("id=\"[^\"]*LabSchTime\">" + c.Term + "<", b.Html);
        b.Post("BT_Add");
        Assert.Equal("申请课程成功[" + TeaStu.SubName + "]", Msg(b));
        Assert.Equal("该选课已经申请,不允许重复申请", TeaStu.ApplyAtViewSub(b, id));
    }

    [Fact]
    public void SubHistoryCancelsWithinTheAllowedDaysOnly()
    {
        var term = TeaStu.NewTerm();
        var (_, id) = TeaStu.TeacherWithApprovedCourse(new Course(term, Browser.Unique("课")));
        var b = NewStudentSignedIn();
        TeaStu.ApplyAtViewSub(b, id);
        b.Get("Student/SubHistory.aspx");
        Assert.Contains(">" + term + "<", TeaStu.RowHtml(b, TeaStu.SubName));

        var days = TeaStu.SetConfig("A040", "0");
        try
        {
            TeaStu.Click(b, TeaStu.SubName, "取消申请");
            Assert.StartsWith("申请时间已过去0天以上,不允许操作", Msg(b));
        }
        finally
        {
            TeaStu.SetConfig("A040", days);
        }
        TeaStu.Click(b, TeaStu.SubName, "取消申请");
        Assert.StartsWith("取消申请课程成功[" + TeaStu.SubName, Msg(b));
        b.Get("Student/SubHistory.aspx");
        Assert.Equal("当前无资料，请添加", Msg(b));
    }

    // ------------------------------------------------------------ the rules applying rests on

    [Fact]
    public void AFullCourseAndABarredStudentAreRefused()
    {
        var term = TeaStu.NewTerm();
        var full = new Course(term, Browser.Unique("课")) { Quantity = "1" };
        var (_, id) = TeaStu.TeacherWithApprovedCourse(full);
        Assert.StartsWith("申请课程成功", TeaStu.ApplyAtViewSub(NewStudentSignedIn(), id));
        Assert.Equal("申请的人数已达到该课程的限制报名人数", TeaStu.ApplyAtViewSub(NewStudentSignedIn(), id));

        var (_, open) = TeaStu.TeacherWithApprovedCourse(new Course(term, Browser.Unique("课")) { Place = TeaStu.Place2 });
        var (stu, name) = TeaStu.NewStudent();
        TeaStu.Bar(stu, name);
        Assert.Equal("你的账号禁止申请此课程", TeaStu.ApplyAtViewSub(SignedIn(stu), open));
    }

    [Fact]
    public void AClashingCourseAndOneOverTheTermLimitAreRefused()
    {
        var term = TeaStu.NewTerm();
        var (_, first) = TeaStu.TeacherWithApprovedCourse(new Course(term, Browser.Unique("课")) { Slots = new[] { "1:1", "3:2" } });
        var (_, clash) = TeaStu.TeacherWithApprovedCourse(new Course(term, Browser.Unique("课")) { Slots = new[] { "3:2" }, Place = TeaStu.Place2 });
        var (_, second) = TeaStu.TeacherWithApprovedCourse(new Course(term, Browser.Unique("课")) { Slots = new[] { "5:1" }, Place = TeaStu.Place2 });
        var (_, third) = TeaStu.TeacherWithApprovedCourse(new Course(term, Browser.Unique("课")) { Slots = new[] { "5:2" }, Place = TeaStu.Place2 });
        var b = NewStudentSignedIn();
        Assert.StartsWith("申请课程成功", TeaStu.ApplyAtViewSub(b, first));
        Assert.Equal("申请课程冲突(课程/上课学年),周3节次2", TeaStu.ApplyAtViewSub(b, clash));

        var limit = TeaStu.SetConfig("A010", "2");
        try
        {
            Assert.StartsWith("申请课程成功", TeaStu.ApplyAtViewSub(b, second));
            Assert.Equal("本学年你已达到最大允许申请课程数,不允许申请", TeaStu.ApplyAtViewSub(b, third));
        }
        finally
        {
            TeaStu.SetConfig("A010", limit);
        }
    }

    [Fact]
    public void ACourseForAnotherGradeOrSexIsRefused()
    {
        var term = TeaStu.NewTerm();
        var (_, otherGrade) = TeaStu.TeacherWithApprovedCourse(new Course(term, Browser.Unique("课")) { Grades = new[] { TeaStu.Grade2 } });
        var (_, girls) = TeaStu.TeacherWithApprovedCourse(new Course(term, Browser.Unique("课")) { Sex = "0", Place = TeaStu.Place2 });
        var boy = NewStudentSignedIn("1");
        Assert.Equal("该课程限制年级与当前学生年级不符", TeaStu.ApplyAtViewSub(boy, otherGrade));
        Assert.Equal("该课程报名有性别限制", TeaStu.ApplyAtViewSub(boy, girls));
        Assert.StartsWith("申请课程成功", TeaStu.ApplyAtViewSub(NewStudentSignedIn("0"), girls));
    }
}
