/*
 * Tests the student pages and the rules for applying to a course. Each test creates a fresh term,
 * an approved course and students through `Fixtures`, then signs each student in with their own
 * `Browser`. Some tests change site settings with `SetConfig`, which returns the previous value.
 * That value is put back in a finally block so later tests see the old setting. `Opened` reaches a
 * course through the ApplySub list by posting the generated name of the row's button, so applying
 * can be tested through both that list and ViewSub.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Galsalor.Tests;

/// <summary>The student area (issue 10): each page's job, then the rules applying rests on.</summary>
public class StudentTests
{
    /// <summary>
    /// Students sign in on the student side, so `teacher` is false.
    /// </summary>
    static Browser SignedIn(Stu s) => Fixtures.SignIn(s.UserID, teacher: false);
    /// <summary>
    /// Sex defaults to "1", the value the tests use for boys.
    /// </summary>
    static Browser NewStudentSignedIn(string sex = "1") => SignedIn(Fixtures.NewStudent(sex: sex));
    /// <summary>
    /// Only the new course's ID is kept.
    /// </summary>
    static string NewApprovedCourse(Course c) => Fixtures.TeacherWithApprovedCourse(c).ID;

    /// <summary>The course opened from the ApplySub list, ready to apply for.</summary>
    static Browser Opened(Browser b, string id) =>
        b.Post(Regex.Match(b.Get("Student/ApplySub.aspx").RowHtml(id), "name=\"([^\"]*BtSubName)\"").Groups[1].Value);

    // ------------------------------------------------------------ the pages' jobs

    [Fact]
    public void SignInOpensTheStudentHomeWithProfileAndApplications()
    {
        var s = Fixtures.NewStudent();
        var id = NewApprovedCourse(new Course(Fixtures.NewTerm(), Browser.Unique("课")));
        // A student account must not sign in on the teacher side.
        Assert.Equal("账号或密码错误", Fixtures.SignIn(s.UserID, teacher: true).Msg());
        var b = SignedIn(s);
        Fixtures.Apply(b, id);
        b.Get("Student/StuIndex.aspx");
        Assert.Matches("id=\"[^\"]*LabStuName\">" + s.Name + "<", b.Html);
        // The class label has the form "[grade] class", with the brackets escaped for the regex.
        Assert.Matches("id=\"[^\"]*LabClassName\">\\[" + Fixtures.Class.Grade + "\\] " + Fixtures.Class.Class + "<", b.Html);
        Assert.Matches("id=\"[^\"]*LabClassStatistics\">总数:\\d+ \\(男:\\d+; 女:\\d+; 保密:\\d+\\)<", b.Html);
        // The single application just made is counted as not yet reviewed.
        Assert.Contains(", 未审核:1;", b.Html);
    }

    [Fact]
    public void StuSettingSavesTheProfileAndPassword()
    {
        var s = Fixtures.NewStudent();
        var b = SignedIn(s).Get("Student/StuSetting.aspx");
        Assert.Contains("value=\"" + s.UserID + "\"", b.Html);
        b.Post("BT_Edit", new() { ["TxtStuHobby"] = "篮球", ["TxtStuEmail"] = "stu@example.com", ["TxtPassword"] = "newpass9" });
        Assert.Equal("设置个人资料成功", b.Msg());
        // Signing in again with the new password proves it was saved, and the home page shows the
        // saved hobby.
        b = Fixtures.SignIn(s.UserID, teacher: false, "newpass9");
        Assert.EndsWith("/Student/StuIndex.aspx", b.Url);
        Assert.Matches("id=\"[^\"]*LabStuHobby\">篮球<", b.Html);
    }

    [Fact]
    public void ApplySubListsOpenCoursesShowsOneAndApplies()
    {
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课"));
        var id = NewApprovedCourse(c);
        var b = NewStudentSignedIn().Get("Student/ApplySub.aspx");
        var row = b.RowHtml(id);
        Assert.Contains("ViewSub.aspx?ID=" + id, row);
        // The row's course button has a generated name, so it is taken from the row HTML and
        // posted.
        b.Post(Regex.Match(row, "name=\"([^\"]*BtSubName)\"").Groups[1].Value);
        Assert.Equal("当前浏览课程[" + c.SubName + "]", b.Msg());
        // Opening the course fills the form with its term.
        Assert.Contains("value=\"" + c.Term + "\"", b.Html);
        b.Post("BT_Add");
        Assert.Equal("申请课程成功[" + c.SubName + "]", b.Msg());
    }

    [Fact]
    public void ViewSubShowsTheCourseAndAppliesOnceOnly()
    {
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课")) { Slots = new[] { "2:3" } };
        var id = NewApprovedCourse(c);
        var b = NewStudentSignedIn().Get("Student/ViewSub.aspx?ID=" + id);
        Assert.Matches("id=\"[^\"]*LabSubTitle\">" + c.Title + "<", b.Html);
        Assert.Matches("id=\"[^\"]*LabSchTime\">" + c.Term + "<", b.Html);
        b.Post("BT_Add");
        Assert.Equal("申请课程成功[" + c.SubName + "]", b.Msg());
        // A second application by the same student is refused.
        Assert.Equal("该选课已经申请,不允许重复申请", Fixtures.Apply(b, id));
    }

    [Fact]
    public void SubHistoryCancelsWithinTheAllowedDaysOnly()
    {
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课"));
        var id = NewApprovedCourse(c);
        var b = NewStudentSignedIn();
        Fixtures.Apply(b, id);
        Assert.Contains(">" + c.Term + "<", b.Get("Student/SubHistory.aspx").RowHtml(c.SubName));

        // Setting the allowed days to 0 makes any cancellation too late.
        var days = Fixtures.SetConfig("A040", "0");
        try
        {
            b.Click(c.SubName, "取消申请");
            Assert.StartsWith("申请时间已过去0天以上,不允许操作", b.Msg());
        }
        finally
        {
            Fixtures.SetConfig("A040", days);
        }
        // With the old setting restored, cancelling succeeds and the history becomes empty.
        b.Click(c.SubName, "取消申请");
        Assert.StartsWith("取消申请课程成功[" + c.SubName, b.Msg());
        Assert.Equal("当前无资料，请添加", b.Get("Student/SubHistory.aspx").Msg());
        // A cancelled application does not block applying again.
        Assert.StartsWith("申请课程成功", Opened(b, id).Post("BT_Add").Msg());
    }

    // ------------------------------------------------------------ the rules applying rests on

    [Fact]
    public void AFullCourseAndABarredStudentAreRefused()
    {
        var term = Fixtures.NewTerm();
        // Quantity "1" allows only one applicant.
        var full = NewApprovedCourse(new Course(term, Browser.Unique("课")) { Quantity = "1" });
        Assert.StartsWith("申请课程成功", Fixtures.Apply(NewStudentSignedIn(), full));
        // The second and third applicants are refused, one through `Fixtures.Apply` and one
        // through the ApplySub page.
        Assert.Equal("申请的人数已达到该课程的限制报名人数", Fixtures.Apply(NewStudentSignedIn(), full));
        Assert.Equal("申请的人数已达到该课程的限制报名人数", Opened(NewStudentSignedIn(), full).Post("BT_Add").Msg());

        var open = NewApprovedCourse(new Course(term, Browser.Unique("课")) { Place = Fixtures.Place2 });
        var s = Fixtures.NewStudent();
        // The barred student is refused through both routes.
        Fixtures.Bar(s);
        Assert.Equal("你的账号禁止申请此课程", Fixtures.Apply(SignedIn(s), open));
        Assert.Equal("你的账号禁止申请此课程", Opened(SignedIn(s), open).Post("BT_Add").Msg());
    }

    [Fact]
    public void StudentsApplyingAtOnceDoNotOverfillACourse()
    {
        var id = NewApprovedCourse(new Course(Fixtures.NewTerm(), Browser.Unique("课")) { Quantity = "1" });
        // Six students: even indexes reach the course through ViewSub and odd ones through
        // ApplySub, so both pages compete for the single place.
        var pages = Enumerable.Range(0, 6).Select(i => i % 2 == 0 ? NewStudentSignedIn().Get("Student/ViewSub.aspx?ID=" + id) : Opened(NewStudentSignedIn(), id)).ToList();
        // The first `ToList` starts all six posts before any `Result` is awaited, so they run
        // concurrently.
        var msgs = pages.Select(p => Task.Run(() => p.Post("BT_Add").Msg())).ToList().Select(t => t.Result).ToList();
        // Exactly one application may succeed.
        Assert.Single(msgs, m => m.StartsWith("申请课程成功"));
    }

    [Fact]
    public void AClashingCourseAndOneOverTheTermLimitAreRefused()
    {
        var term = Fixtures.NewTerm();
        Course At(string slot, string place) => new(term, Browser.Unique("课")) { Slots = new[] { slot }, Place = place };
        // The first course takes day 1 period 1 and day 3 period 2.
        var first = NewApprovedCourse(new Course(term, Browser.Unique("课")) { Slots = new[] { "1:1", "3:2" } });
        var clash = NewApprovedCourse(At("3:2", Fixtures.Place2));
        var second = NewApprovedCourse(At("5:1", Fixtures.Place2));
        var third = NewApprovedCourse(At("5:2", Fixtures.Place2));
        var b = NewStudentSignedIn();
        Assert.StartsWith("申请课程成功", Fixtures.Apply(b, first));
        // The clash message names the shared slot: "3:2" is reported as 周3节次2.
        Assert.Equal("申请课程冲突(课程/上课学年),周3节次2", Fixtures.Apply(b, clash));

        // With the term limit set to 2, the first and second courses fill it, so the third is
        // refused.
        var limit = Fixtures.SetConfig("A010", "2");
        try
        {
            Assert.StartsWith("申请课程成功", Fixtures.Apply(b, second));
            Assert.Equal("本学年你已达到最大允许申请课程数,不允许申请", Fixtures.Apply(b, third));
        }
        finally
        {
            Fixtures.SetConfig("A010", limit);
        }
    }

    [Fact]
    public void ACourseForAnotherGradeOrSexIsRefused()
    {
        var term = Fixtures.NewTerm();
        // Students from `NewStudent` are not in `Grade2`, so this course must refuse them.
        var otherGrade = NewApprovedCourse(new Course(term, Browser.Unique("课")) { Grades = new[] { Fixtures.Grade2 } });
        // Sex "0" limits the course to girls: the boy is refused and a girl is accepted.
        var girls = NewApprovedCourse(new Course(term, Browser.Unique("课")) { Sex = "0", Place = Fixtures.Place2 });
        var boy = NewStudentSignedIn("1");
        Assert.Equal("该课程限制年级与当前学生年级不符", Fixtures.Apply(boy, otherGrade));
        Assert.Equal("该课程报名有性别限制", Fixtures.Apply(boy, girls));
        Assert.StartsWith("申请课程成功", Fixtures.Apply(NewStudentSignedIn("0"), girls));
    }
}
