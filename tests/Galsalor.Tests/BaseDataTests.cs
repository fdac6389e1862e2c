/*
 * Drives the admin base-data pages over HTTP with the shared admin Browser from Fixtures, and
 * checks each page's LabMsg message and grid rows. Adding goes through AddP, which opens the add
 * panel, posts the name with state Y and returns to the list. Editing goes through Update: the
 * row's 编辑 link, then 更新 with the changed fields. Rows are found through Row, which walks the
 * grid's pages. Names come from Browser.Unique, so they don't collide with rows that earlier tests
 * left in the same database.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Galsalor.Tests;

/// <summary>The admin base-data pages (issue 6): each page's job, then the rules they rest on.</summary>
public class BaseDataTests
{
    // ------------------------------------------------------------ the pages' jobs

    [Fact]
    public void SchTimeAddRenameDisableDelete()
    {
        var b = Open("BS_SchTime");
        var name = Browser.Unique("学期");
        // AddP reads the message before it posts Button2, and it leaves the page on the list so
        // the row can be looked up next.
        Assert.Equal("添加学期成功[" + name + "]", b.AddP("TxtSubName", name));
        // the new row's ID is AutoNewStrID's: the date and a running number of 8 digits
        Assert.Matches("^<tr[^>]*>\\s*<td>" + DateTime.Now.ToString("yyyyMMdd") + "\\d{8}</td>", b.RowHtml(name));

        var renamed = name + "改";
        // Update finds the row by its old name, so the rename and state N go in one 更新 post.
        Update(b, name, newName: renamed, state: "N");
        Assert.Equal("编辑学期成功[" + renamed + "]", b.Msg());
        Assert.Contains("<td>N</td>", b.RowHtml(renamed));

        // Click finds the 删除 link inside the row showing renamed and posts its __doPostBack
        // target.
        b.Click(renamed, "删除");
        Assert.Equal("刪除一个学期成功[" + renamed + "]", b.Msg());
        // Row returns -1 only after trying every pager page.
        Assert.Equal(-1, b.Row(renamed));
    }

    [Fact] public void SubjectAddThenList() => AddThenList("BS_Subject", "TxtSubName", "学习领域", Browser.Unique("领域"));
    [Fact] public void SubTypeAddThenList() => AddThenList("BS_SubType", "TxtSubName", "课程类型", Browser.Unique("类型"));
    /// <summary>
    /// Periods must be numbers (see PeriodThatIsNotANumberIsRefused), so the name is a random value
    /// from 1000 to 9999.
    /// </summary>
    [Fact] public void PeriodAddThenList() => AddThenList("BS_Period", "TxtSubName", "学时", Random.Shared.Next(1000, 10000).ToString());
    [Fact] public void RankAddThenList() => AddThenList("BS_Rank", "TxtSubName", "等级", Browser.Unique("等级"));
    [Fact] public void SchAreaAddThenList() => AddThenList("BS_SchArea", "TxtSchAreaName", "校区代码", Browser.Unique("校区"));
    [Fact] public void SchPlaceAddThenList() => AddThenList("BS_SchPlace", "TxtSubName", "上课地点", Browser.Unique("地点"));
    [Fact] public void GradeAddThenList() => AddThenList("BS_Grade", "TxtGradeName", "年级名称", Browser.Unique("年级"));
    [Fact] public void GroupAddThenList() => AddThenList("BS_Group", "TxtSchAreaName", "开课组/系", Browser.Unique("组"));
    [Fact] public void LimitAddThenList() => AddThenList("BS_Limit", "TxtLimitName", "限制要求", Browser.Unique("限制"));
    [Fact] public void CreditAddThenList() => AddThenList("BS_Credit", "TxtSubName", "学分", Random.Shared.Next(1000, 10000).ToString());

    [Fact]
    public void SubTerminationAddThenList()
    {
        var b = Open("BS_SubTermination");
        var r = Random.Shared;
        // Start years fall in 2100–2899 and end years in 2900–2999, so the end is always later.
        // Days stay within 1–28, which every month has, and :00 pads month and day to two digits,
        // e.g. 2345-07-03.
        string start = $"{r.Next(2100, 2900)}-{r.Next(1, 13):00}-{r.Next(1, 29):00}", end = $"{r.Next(2900, 3000)}-{r.Next(1, 13):00}-{r.Next(1, 29):00}";
        // These are the steps of AddP, with two date boxes and a comment instead of one name box.
        b.Post("Button1").Post("BT_Add", new() { ["TxtDateStart"] = start, ["TxtDateEnd"] = end, ["DDLState"] = "Y", ["TxtComment"] = "秋季报名" });
        Assert.Equal("添加报名时间成功[" + start + "~" + end + "]", b.Msg());
        // Button2 returns to the list; the row is found by its start date and must show the end
        // date in a cell of its own.
        Assert.Contains("<td>" + end + "</td>", b.Post("Button2").RowHtml(start));
    }

    [Fact]
    public void SubNameAddThenList()
    {
        // NewSubName adds a new learning area and course type, then a course name pointing at
        // both, so the listed row must name them.
        var (name, subject, type) = Fixtures.NewSubName();
        var row = Open("BS_SubName").RowHtml(name);
        Assert.Contains(subject, row);
        Assert.Contains(type, row);
    }

    [Fact]
    public void ClassAddThenList()
    {
        var cls = Fixtures.NewClass();
        // NewClass has already added the class under a new grade, and its row must show that
        // grade.
        Assert.Contains(cls.Grade, Open("BS_Class").RowHtml(cls.Class));
    }

    // The fixed options: disable the last one of each list, see it, and enable it again at once (the course
    // pages offer only the enabled course properties and textbook options, and other tests take the first).
    [Fact] public void SexDisableEnable() => DisableEnable("BS_Sex", "保密/不限", "编辑性别成功,ID[2]");
    /// <summary>
    /// Each expected message carries the ID the page reports for that option.
    /// </summary>
    [Fact] public void SignTypeDisableEnable() => DisableEnable("BS_SignType", "不限", "编辑报名方式成功,ID[2]");
    [Fact] public void SubPropertyDisableEnable() => DisableEnable("BS_SubProperty", "选修", "编辑课程性质成功,ID[2]");
    [Fact] public void EnrollDisableEnable() => DisableEnable("BS_Enroll", "老师甄选", "编辑录取方式成功,ID[1]");
    [Fact] public void TextBookDisableEnable() => DisableEnable("BS_TextBook", "不需要预定教材", "编辑预定教材成功,ID[2]");

    // ------------------------------------------------------------ the rules

    [Fact]
    public void DuplicateNameIsRefused()
    {
        var b = Open("BS_SchTime");
        var (first, second) = (Browser.Unique("学期"), Browser.Unique("学期"));
        b.AddP("TxtSubName", first);
        // Adding the same name a second time is refused as already existing.
        Assert.Equal("学期[" + first + "]已存在，不允許添加", b.AddP("TxtSubName", first));
        b.AddP("TxtSubName", second);
        // Renaming the second term to the first one's name must be refused as a duplicate on edit
        // too.
        Update(b, second, newName: first);
        Assert.Equal("学期[" + first + "]重复，编辑失败", b.Msg());
    }

    [Fact]
    public void EmptyNameIsRefused()
    {
        var b = Open("BS_SchTime");
        Assert.Equal("请输入学期", b.AddP("TxtSubName", ""));
        var name = Browser.Unique("学期");
        b.AddP("TxtSubName", name);
        // An empty rename posts "" into the row's edit box.
        Update(b, name, newName: "");
        Assert.Equal("请输入学期", b.Msg());
        // A fresh GET shows what the database holds rather than the refused edit form.
        Assert.True(Open("BS_SchTime").Row(name) >= 0, "the term keeps its name");
    }

    // The course and the student are made through their own pages (ReleaseSub, admin Student).
    [Fact]
    public void DeleteIsRefusedWhileInUse()
    {
        var term = Fixtures.NewTerm();
        // A new teacher signs in and opens a course in the new term at ReleaseSub, so the term now
        // has a course under it.
        Assert.StartsWith("添加我的选课成功", Fixtures.Release(Fixtures.SignIn(Fixtures.NewTeacher().ID, teacher: true), new Course(term, Browser.Unique("课"))));
        Assert.Equal("刪除一个学期失败[" + term + "],其下有选课", Open("BS_SchTime").Click(term, "删除").Msg());

        var cls = Fixtures.NewClass();
        // The new student puts the class in use.
        Fixtures.NewStudent(cls);
        Assert.Equal("刪除一个班级失败[" + cls.Class + "],其下有学生", Open("BS_Class").Click(cls.Class, "删除").Msg());

        // a grade with a class: refused, then deleted once its class is gone
        var empty = Fixtures.NewClass();
        // NewClass made this class with no students, so only the class itself blocks the grade.
        Assert.Equal("刪除一个年级失败[" + empty.Grade + "],其下有班级", Open("BS_Grade").Click(empty.Grade, "删除").Msg());
        Assert.Equal("刪除一个班级成功[" + empty.Class + "]", Open("BS_Class").Click(empty.Class, "删除").Msg());
        Assert.Equal("刪除一个年级成功[" + empty.Grade + "]", Open("BS_Grade").Click(empty.Grade, "删除").Msg());
    }

    [Fact]
    public void PeriodThatIsNotANumberIsRefused()
    {
        var b = Open("BS_Period");
        // A value with non-digit text is refused and never listed.
        Assert.Equal("请正确输入学时", b.AddP("TxtSubName", "12节"));
        Assert.Equal(-1, b.Row("12节"));
    }

    // ------------------------------------------------------------ helpers

    static Browser Open(string page) => Fixtures.Admin.Get("Admin/" + page + ".aspx");

    /// <summary>
    /// Row walks every pager page, so the new row is found even after the list has grown past its
    /// first page.
    /// </summary>
    static void AddThenList(string page, string box, string label, string name)
    {
        var b = Open(page);
        Assert.Equal("添加" + label + "成功[" + name + "]", b.AddP(box, name));
        Assert.True(b.Row(name) >= 0, name + " is listed on " + page);
    }

    /// <summary>
    /// The finally block sets the option back to Y even when an assertion on the disabled row
    /// fails; the failure still propagates afterwards.
    /// </summary>
    static void DisableEnable(string page, string option, string message)
    {
        var b = Open(page);
        try
        {
            Update(b, option, state: "N");
            Assert.Equal(message, b.Msg());
            Assert.Contains("<td>N</td>", b.RowHtml(option));
        }
        finally
        {
            Update(b, option, state: "Y");
        }
        // Re-enabling gives the same message as disabling, since both are edits of the same ID.
        Assert.Equal(message, b.Msg());
        Assert.Contains("<td>Y</td>", b.RowHtml(option));
    }

    /// <summary>Edits the grid row showing name in place: the name in the row's text box, the state in DDLState.</summary>
    static void Update(Browser b, string name, string newName = null, string state = null)
    {
        // 编辑 puts the row in edit mode with its name in a text box; Row and TextBox still find the
        // row through that box's value attribute.
        b.Click(name, "编辑");
        var set = new Dictionary<string, string>();
        if (newName != null) set[b.TextBox(name)] = newName;
        if (state != null) set["DDLState"] = state;
        // The 更新 link posts the whole form, so fields not in set keep the values the edit row
        // shows.
        b.Click(name, "更新", set);
    }
}
