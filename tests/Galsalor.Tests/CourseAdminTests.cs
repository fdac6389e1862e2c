/*
 * Tests admin review of teachers' courses at Release and ViewSub, and score entry and export at
 * StudentScore and StudentScoreExcel. Opened makes each course with a new teacher in a new term.
 * Listed filters Release by that term, and Detail goes from there to the course's ViewSub page.
 * Listed, Detail and the tests all drive the one Fixtures.Admin Browser, so a local b always shows
 * whichever page was loaded last, and the order of these calls decides which form a later Post
 * sends.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Galsalor.Tests;

/// <summary>Admin course review and scores (issue 8).</summary>
public class CourseAdminTests
{
    /// <summary>A new teacher's course in a new term, waiting for review; the teacher's name.</summary>
    static (Course, string) Opened()
    {
        // NewTeacher gives the UserID, used to sign in, and the name the lists show.
        var (tea, name) = Fixtures.NewTeacher();
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课"));
        Assert.StartsWith("添加我的选课成功", Fixtures.Release(Fixtures.SignIn(tea, teacher: true), c));
        return (c, name);
    }

    /// <summary>Release listing the term's courses.</summary>
    static Browser Listed(string term)
    {
        var b = Fixtures.Admin.Get("Admin/Release.aspx");
        // Option maps the term's text to the value the term list posts.
        return b.Post("BtSearch", new() { ["DDLSchTimeID"] = b.Option("DDLSchTimeID", term) });
    }

    /// <summary>Opens the course's detail from Release (its box ticked, 课程明细); the course ID.</summary>
    static string Detail(Course c)
    {
        var b = Listed(c.Term);
        // Ticking the row's CheckSelect box and pressing BtMenuEdit leads to ViewSub, which the
        // next line checks.
        b.Post("BtMenuEdit", new() { [b.Box(c.Title)] = "on" });
        Assert.Contains("/Admin/ViewSub.aspx?ID=", b.Url);
        // The ID is read from the URL reached, e.g. ViewSub.aspx?ID=123 gives 123.
        return Regex.Match(b.Url, @"ID=(\w+)").Groups[1].Value;
    }

    [Fact]
    public void ReleaseListsChangesStateAndDeletesCourses()
    {
        var (c, teacher) = Opened();
        var b = Listed(c.Term);
        Assert.Contains("未审核", b.RowHtml(c.Title));
        Assert.Contains(teacher, b.RowHtml(c.Title));

        // Searching by course name narrows the list before the row is edited.
        b.Post("BtSearch", new() { ["TxtSearchUser"] = c.SubName });
        // Approving from the grid is refused, and the page points to the course detail instead.
        b.Click(c.Title, "编辑").Click(c.Title, "更新", new() { ["DDLState"] = "Y" }).Has("核准请点开课程明细进行操作");
        // Rejecting (state E) from the grid is allowed; Listed reloads the same admin Browser that
        // b holds.
        Listed(c.Term).Click(c.Title, "编辑").Click(c.Title, "更新", new() { ["DDLState"] = "E" }).Has($"修改选课状态成功[{c.SubName}]");
        // b is that Browser, so its row now shows the rejected state.
        Assert.Contains("审核不过", b.RowHtml(c.Title));

        // Deleting an unapproved course succeeds for the one ticked row.
        b.Post("BtMenuDel", new() { [b.Box(c.Title)] = "on" }).Has("删除[1]笔数据成功");
        Assert.DoesNotContain(c.Title, Listed(c.Term).Html);
    }

    [Fact]
    public void ViewSubApprovesTheCourseAndReleaseShowsItApprovedAndWillNotDeleteIt()
    {
        var ((c, teacher), (gone, _)) = (Opened(), Opened());
        // Detail leaves the admin on c's ViewSub page, which the next line reads.
        var id = Detail(c);
        var b = Fixtures.Admin.Has(c.Title).Has(teacher).Has(c.Term).Has("未审核");
        b.Post("BT_Save", new() { ["DDLState"] = "Y" }).Has("修改选课状态成功[已核准]");

        // Listed moves the admin back to Release, so the next delete is posted from that list.
        Assert.Contains("已核准", Listed(c.Term).RowHtml(c.Title));
        // An approved course is refused deletion and stays listed as approved.
        b.Post("BtMenuDel", new() { [b.Box(c.Title)] = "on" }).Has("笔数据已审核通过,不允许删除");
        Assert.Contains("已核准", Listed(c.Term).RowHtml(c.Title));

        // Detail moved the admin to ViewSub again, so Listed reopens Release before gone's box can
        // be ticked.
        var goneId = Detail(gone);
        Listed(gone.Term);
        b.Post("BtMenuDel", new() { [b.Box(gone.Title)] = "on" }).Has("删除[1]笔数据成功");
        // Once a course is deleted, its detail page refuses any state change.
        b.Get("Admin/ViewSub.aspx?ID=" + goneId).Post("BT_Save", new() { ["DDLState"] = "Y" }).Has("状态为已删除的资料,不允许修改");
        // The refused deletion left c approved.
        b.Get("Admin/ViewSub.aspx?ID=" + id).Has("已核准");
    }

    [Fact]
    public void CreditScoresAreEnteredSavedAndExported()
    {
        var term = Fixtures.NewTerm();
        // The rank course sits in slot 2:1 rather than the default 1:1 of the credit course, and
        // it is scored by rank (R).
        var (credit, rank) = (new Course(term, Browser.Unique("课")), new Course(term, Browser.Unique("课")) { Slots = new[] { "2:1" }, EndType = "R" });
        // id is the credit course's ID, the first one passed.
        var (tea, id) = Fixtures.TeacherWithApprovedCourse(credit, rank);
        var (s, cls) = (Fixtures.NewStudent(), Fixtures.Class);
        Fixtures.Enrol(tea, s, id, Fixtures.CourseId(tea, rank.Title));

        var b = Fixtures.Admin.Get("Admin/StudentScore.aspx");
        // Posting with DDLGrade as the event target imitates its auto-postback, which fills the
        // class list for the next post.
        b.Post(null, new() { ["DDLGrade"] = cls.GradeID }, "DDLGrade");
        b.Post("BtMenuList", new() { ["DDLSchTimeID"] = b.Option("DDLSchTimeID", term), ["DDLClass"] = cls.ClassID, ["DDLSubName"] = b.Option("DDLSubName", credit.SubName) });
        b.Has(s.Name).Has(s.Number);

        b.Post("BtMenuEdit");
        // Both names come from the student's row: its CheckSelect box and its TxtScore box.
        var (box, score) = (b.Box(s.Number), b.Box(s.Number, "TxtScore"));
        // 1000 is refused as too large, while 95 on the next line is saved for the one ticked row
        // of the class.
        b.Post("BtMenuMan", new() { [box] = "on", [score] = "1000" }).Has("笔数据异常,数字太大");
        b.Post("BtMenuMan", new() { [box] = "on", [score] = "95" }).Has($"操作[{cls.Class}]的[1]笔数据成功");
        Assert.Contains(">95<", b.RowHtml(s.Number));

        // The name search lists both of the student's courses, the credit one and the rank one.
        b.Post("BtSearch", new() { ["TxtSearchUser"] = s.Name }).Has("当前共有资料数：2");
        // The search left edit mode, so saving is refused.
        b.Post("BtMenuMan", new() { ["CheckSelect"] = "on" }).Has("非编辑模式,不允许保存");

        // Download checks that the reply is an Excel attachment and makes its text the Html.
        b.Download("BtExport").Has(s.Name).Has(">95<");
        // The file is named after the class; both sides are lowercased because percent-escapes may
        // differ in case.
        Assert.Contains(Uri.EscapeDataString(cls.Class + ".xls").ToLower(), b.Response.Content.Headers.ContentDisposition.ToString().ToLower());
    }

    [Fact]
    public void RankScoresArePickedFromTheRankList()
    {
        // Add returns the new rank's name, which DDLScore is later posted with.
        var rank = Fixtures.Add("BS_Rank", "TxtSubName", Browser.Unique("优"));
        var (tea, id) = Fixtures.TeacherWithApprovedCourse(new Course(Fixtures.NewTerm(), Browser.Unique("课")) { EndType = "R" });
        var s = Fixtures.NewStudent();
        Fixtures.Enrol(tea, s, id);

        var b = Fixtures.Admin.Get("Admin/StudentScore.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = s.Name }).Has("当前共有资料数：1");
        // With one record listed, "CheckSelect" resolves to that row's box, the first on the page.
        b.Post("BtMenuEdit").Post("BtMenuMan", new() { ["CheckSelect"] = "on", ["DDLScore"] = rank }).Has("笔数据成功");
        Assert.Contains(rank, b.RowHtml(s.Number));
    }

    [Fact]
    public void ScoreExportListsEnrolledScoresOrStudentsMissingARequiredCourse()
    {
        var cls = Fixtures.NewClass();
        // The course is offered only to the new class's grade.
        var c = new Course(Fixtures.NewTerm(), Browser.Unique("课")) { Grades = new[] { cls.Grade } };
        var (tid, teacher) = Fixtures.NewTeacher();
        var tea = Fixtures.SignIn(tid, teacher: true);
        var id = Fixtures.Approved(tea, c);
        // Both students are in that class, and only s enrols.
        var (s, missing) = (Fixtures.NewStudent(cls), Fixtures.NewStudent(cls));
        Fixtures.Enrol(tea, s, id);

        var b = Fixtures.Admin.Get("Admin/StudentScoreExcel.aspx");
        var pick = new Dictionary<string, string> { ["DDLSchTimeID"] = b.Option("DDLSchTimeID", c.Term), ["DDLGrade"] = cls.GradeID };
        // Without CheckBoxFlag, the search lists students of the grade who are missing the course,
        // together with the course name, so the enrolled student is absent.
        b.Post("BtSearch", pick).Has(missing.Name).Has(c.SubName);
        Assert.DoesNotContain(s.Name, b.Html);

        pick["CheckBoxFlag"] = "on";
        // With CheckBoxFlag ticked, the search lists enrolled scores instead, with the place and
        // the teacher.
        b.Post("BtSearch", pick).Has(s.Name).Has(c.Place).Has(teacher);
        Assert.DoesNotContain(missing.Name, b.Html);
        b.Download("BtExport").Has(s.Name);
        // The export file is named after the grade.
        Assert.Contains(Uri.EscapeDataString(cls.Grade + ".xls").ToLower(), b.Response.Content.Headers.ContentDisposition.ToString().ToLower());
    }
}
