/*
 * Drives the teacher side of the web app through the `Browser` and `Fixtures` helpers, checking
 * page output and the message that `Msg()` returns. The first group of tests covers each page's
 * job: signing in, the home page, profile settings, releasing and editing courses, approving
 * applicants, listing finished courses, and scoring and export. The last two tests cover the rules
 * on release dates, timetable clashes and editing approved courses. Most tests build their own
 * teacher, term and course titles, so counts such as "1" refer only to data made inside that test.
 */
using System;
using Xunit;

namespace Galsalor.Tests;

/// <summary>The teacher and student sign-in and the teacher area (issue 9).</summary>
public class TeacherTests
{
    /// <summary>
    /// `NewTeacher` returns an ID and a name; this helper uses only the ID to sign in as a teacher.
    /// </summary>
    static Browser NewTeacherSignedIn() => Fixtures.SignIn(Fixtures.NewTeacher().ID, teacher: true);

    // ------------------------------------------------------------ the pages' jobs

    [Fact]
    public void SignInRefusesAWrongPasswordAndOpensTheTeacherHome()
    {
        var (tea, _) = Fixtures.NewTeacher();
        // A wrong password leaves the browser on the sign-in page; the variable is then reused for
        // a second, correct sign-in.
        var b = Fixtures.SignIn(tea, teacher: true, "wrongpass");
        Assert.Equal("账号或密码错误", b.Msg());
        Assert.EndsWith("/Login.aspx", b.Url);

        b = Fixtures.SignIn(tea, teacher: true);
        Assert.EndsWith("/Teacher/Index.aspx", b.Url);
        // The pattern allows any prefix before the control ID, so the test holds whatever naming
        // container the label sits in.
        Assert.Matches("id=\"[^\"]*LabUserID\">" + tea + "<", b.Html);
    }

    [Fact]
    public void ATeacherPageOpenedWithoutSigningInSendsToTheSignIn()
    {
        // A browser that has not signed in is sent back by a script `location.href` in the
        // returned page, and the course grid is not rendered.
        var b = new Browser().Get("Teacher/ModifySub.aspx");
        Assert.Contains("老师登录已超时", b.Html);
        Assert.Contains("location.href='/Login.aspx'", b.Html);
        Assert.DoesNotContain("GridView1", b.Html);
    }

    [Fact]
    public void IndexShowsProfileAndCourseCountsPerTerm()
    {
        var (tea, name) = Fixtures.NewTeacher();
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课"));
        var b = Fixtures.SignIn(tea, teacher: true);
        Fixtures.Release(b, c);
        b.Get("Teacher/Index.aspx");
        Assert.Matches("id=\"[^\"]*LabTeaName\">" + name + "<", b.Html);
        Assert.Matches("id=\"[^\"]*LabBSTeaName\">我不是班主任<", b.Html);
        // Only one course has been released in a fresh term, so the home page reports one
        // unapproved course for that term.
        Assert.Contains(c.Term + ", 未审核:1;", b.Html);
    }

    [Fact]
    public void TeaSettingSavesTheProfileAndPassword()
    {
        var (tea, _) = Fixtures.NewTeacher();
        var b = Fixtures.SignIn(tea, teacher: true).Get("Teacher/TeaSetting.aspx");
        b.Post("BT_Edit", new() { ["TxtUserName"] = "李新名", ["TxtPassword"] = "newpass9", ["TxtPosition"] = "教研组长" });
        Assert.Equal("设置个人资料成功", b.Msg());
        // Signing in again with the new password proves the password was saved; the profile fields
        // are then checked on the home page.
        b = Fixtures.SignIn(tea, teacher: true, "newpass9");
        Assert.Matches("id=\"[^\"]*LabPosition\">教研组长<", b.Html);
        Assert.Matches("id=\"[^\"]*_UserName\">李新名<", b.Html);
    }

    [Fact]
    public void ReleaseSubAddsACourseWaitingForApproval()
    {
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课"));
        var b = NewTeacherSignedIn();
        Assert.Equal("添加我的选课成功[" + c.SubName + "]", Fixtures.Release(b, c));
        // `RowHtml` picks the grid row by course title, and the new course shows the unapproved
        // state and its term.
        var row = b.Get("Teacher/ModifySub.aspx").RowHtml(c.Title);
        Assert.Contains(">未审核<", row);
        Assert.Contains(">" + c.Term + "<", row);
    }

    [Fact]
    public void ModifySubEditsTheStateFromTheCurrentOneAndDeletesTheChecked()
    {
        var term = Fixtures.NewTerm();
        // The second course gets slot "2:1" so that releasing both courses in the same term does
        // not hit the clash rule tested below.
        var (kept, dropped) = (new Course(term, Browser.Unique("课")), new Course(term, Browser.Unique("课")) { Slots = new[] { "2:1" } });
        var b = NewTeacherSignedIn();
        Fixtures.Release(b, kept);
        Fixtures.Release(b, dropped);

        b.Get("Teacher/ModifySub.aspx").Click(kept.Title, "编辑");
        // The edit row starts with the course's current state, "N", selected.
        Assert.Matches("<option selected=\"selected\" value=\"N\">未审核</option>", b.Html);
        b.Click(kept.Title, "更新", new() { ["DDLState"] = "Y" });
        Assert.Equal("修改选课状态成功[" + kept.Title + "]", b.Msg());
        Assert.Contains(">已核准<", b.RowHtml(kept.Title));

        // `Box` gives the checkbox field for the row with this title; checking it and posting
        // `BtMenuDel` deletes that course.
        b.Post("BtMenuDel", new() { [b.Box(dropped.Title)] = "on" });
        Assert.Equal("删除[1]笔数据成功", b.Msg());
        // The deleted course still appears in the grid, now shown in the deleted state.
        Assert.Contains(">已删除<", b.RowHtml(dropped.Title));
        // After the approval, the kept course's row links to both `ShowSub` and `ApplyStu` by
        // course ID.
        Assert.Contains("ShowSub.aspx?ID=" + Fixtures.CourseId(b, kept.Title), b.Html);
        Assert.Contains("ApplyStu.aspx?ID=" + Fixtures.CourseId(b, kept.Title), b.Html);
    }

    [Fact]
    public void ShowSubSavesAnUnapprovedCourse()
    {
        var (tea, name) = Fixtures.NewTeacher();
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课"));
        var b = Fixtures.SignIn(tea, teacher: true);
        Fixtures.Release(b, c);
        var id = Fixtures.CourseId(b.Get("Teacher/ModifySub.aspx"), c.Title);
        b.Get("Teacher/ShowSub.aspx?ID=" + id);
        Assert.Equal("当前浏览课程[" + c.SubName + "]", b.Msg());
        Assert.Contains("value=\"" + name + "\"", b.Html);
        b.Post("BT_Save", new() { ["TxtStuQuantity"] = "45", ["TxtComment"] = "改为45人" });
        Assert.Equal("保存课程修改成功[" + c.SubName + "]", b.Msg());
        Assert.Contains(">45<", b.Get("Teacher/ModifySub.aspx").RowHtml(c.Title));
    }

    [Fact]
    public void ApplyStuApprovesTheCheckedApplicants()
    {
        var (b, id) = Fixtures.TeacherWithApprovedCourse(new Course(Fixtures.NewTerm(), Browser.Unique("课")));
        var s = Fixtures.NewStudent();
        // The student applies from a separate browser session, and `Apply` returns the page
        // message.
        Assert.StartsWith("申请课程成功", Fixtures.Apply(Fixtures.SignIn(s.UserID, teacher: false), id));

        b.Get("Teacher/ApplyStu.aspx?ID=" + id);
        Assert.Contains(">未审核<", b.RowHtml(s.Name));
        // One post carries both the checked applicants and the target state `DDLState`.
        b.Post("BtMenuMan", new() { [b.Box(s.Name)] = "on", ["DDLState"] = "Y" });
        Assert.Equal("操作[1]笔数据状态改为[已核准]成功", b.Msg());
        Assert.Contains(">已核准<", b.RowHtml(s.Name));
    }

    [Fact]
    public void EndSubListsFinishedCoursesWithTheirScoreLink()
    {
        var now = DateTime.Now;
        // Dates 30, 20 and 10 days back mark this course as finished; `open` keeps its default
        // dates, so the count of 1 shows that only the finished course is listed.
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课")) { Start = now.AddDays(-30), End = now.AddDays(-20), Exam = now.AddDays(-10) };
        var open = new Course(c.Term, Browser.Unique("课")) { Slots = new[] { "3:3" } };
        var (b, id) = Fixtures.TeacherWithApprovedCourse(c, open);
        b.Get("Teacher/EndSub.aspx");
        Assert.Equal("当前共有资料数：1", b.Msg());
        Assert.Contains("ScoreStu.aspx?ID=" + id, b.RowHtml(c.Title));
        b.Post("BtMenuDel", new() { [b.Box(c.Title)] = "on" });
        Assert.Equal("删除[1]笔数据成功", b.Msg());
    }

    [Fact]
    public void ScoreStuSavesTheCheckedScoresAndExportsThem()
    {
        var (b, id) = Fixtures.TeacherWithApprovedCourse(new Course(Fixtures.NewTerm(), Browser.Unique("课")));
        var s = Fixtures.NewStudent();
        Fixtures.Enrol(b, s, id);

        b.Get("Teacher/ScoreStu.aspx?ID=" + id);
        Assert.Equal("当前班级共有学生数：1", b.Msg());
        // `Button1` is posted first; the checked student and the score are then submitted with
        // `BtMenuMan`.
        b.Post("Button1").Post("BtMenuMan", new() { [b.Box(s.Name)] = "on", ["TxtScore"] = "95" });
        Assert.Equal("操作的[1]笔数据成功", b.Msg());
        Assert.Matches("LabScore[^\"]*\">95<", b.Html);

        // The export download must contain both the student's name and the saved score.
        b.Download("BtExport").Has(">" + s.Name + "<").Has(">95<");
    }

    // ------------------------------------------------------------ the rules

    [Fact]
    public void ReleaseRefusesApplyEndBeforeStartAndAClashWithAnApprovedCourse()
    {
        // The approved course holds slots "1:2" and "4:5" at the default place.
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课")) { Slots = new[] { "1:2", "4:5" } };
        var (b, _) = Fixtures.TeacherWithApprovedCourse(c);

        var now = DateTime.Now;
        // The sign-up ends 1 day from now but starts 5 days from now, so the end comes before the
        // start and the release is refused.
        var backwards = new Course(c.Term, Browser.Unique("课")) { Slots = new[] { "6:6" }, Start = now.AddDays(5), End = now.AddDays(1) };
        Assert.Equal("报名时间范围选择错误", Fixtures.Release(b, backwards));

        var clash = new Course(c.Term, Browser.Unique("课")) { Slots = new[] { "2:2", "4:5" } };
        // Only "4:5" overlaps the approved course, and the message names weekday 4, period 5.
        Assert.Equal("选课资料与已有资料冲突(上课学期/地点),周4节次5", Fixtures.Release(b, clash));

        var elsewhere = new Course(c.Term, Browser.Unique("课")) { Slots = new[] { "4:5" }, Place = Fixtures.Place2 };
        // The same slot at `Place2` is accepted, so a clash needs the same term and the same
        // place.
        Assert.StartsWith("添加我的选课成功", Fixtures.Release(b, elsewhere));
    }

    [Fact]
    public void EditingAnApprovedCourseIsRefused()
    {
        var (b, id) = Fixtures.TeacherWithApprovedCourse(new Course(Fixtures.NewTerm(), Browser.Unique("课")));
        // `ShowSub` refuses to save an approved course, while `ShowSubSavesAnUnapprovedCourse`
        // shows that the same save succeeds before approval.
        b.Get("Teacher/ShowSub.aspx?ID=" + id).Post("BT_Save", new() { ["TxtStuQuantity"] = "99" });
        Assert.Equal("该课程已被核准,不允许修改", b.Msg());
    }
}
