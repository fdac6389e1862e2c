using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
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
        Assert.Equal("添加学期成功[" + name + "]", AddP(b, "TxtSubName", name));
        var i = Row(b, name);
        Assert.True(i >= 0, "the new term is listed");

        var renamed = name + "改";
        Update(b, i, newName: renamed, state: "N");
        Assert.Equal("编辑学期成功[" + renamed + "]", Msg(b));
        i = Row(b, renamed);
        Assert.Contains("<td>N</td>", RowHtml(b, i));

        Command(b, "Delete$" + i);
        Assert.Equal("刪除一个学期成功[" + renamed + "]", Msg(b));
        Assert.Equal(-1, Row(b, renamed));
    }

    [Fact] public void SubjectAddThenList() => AddThenList("BS_Subject", "TxtSubName", "学习领域", Browser.Unique("领域"), comment: true);
    [Fact] public void SubTypeAddThenList() => AddThenList("BS_SubType", "TxtSubName", "课程类型", Browser.Unique("类型"), comment: true);
    [Fact] public void PeriodAddThenList() => AddThenList("BS_Period", "TxtSubName", "学时", Random.Shared.Next(1000, 10000).ToString(), comment: true);
    [Fact] public void RankAddThenList() => AddThenList("BS_Rank", "TxtSubName", "等级", Browser.Unique("等级"), comment: true);
    [Fact] public void SchAreaAddThenList() => AddThenList("BS_SchArea", "TxtSchAreaName", "校区代码", Browser.Unique("校区"));
    [Fact] public void SchPlaceAddThenList() => AddThenList("BS_SchPlace", "TxtSubName", "上课地点", Browser.Unique("地点"), comment: true);
    [Fact] public void GradeAddThenList() => AddThenList("BS_Grade", "TxtGradeName", "年级名称", Browser.Unique("年级"));
    [Fact] public void GroupAddThenList() => AddThenList("BS_Group", "TxtSchAreaName", "开课组/系", Browser.Unique("组"));
    [Fact] public void LimitAddThenList() => AddThenList("BS_Limit", "TxtLimitName", "限制要求", Browser.Unique("限制"));
    [Fact] public void CreditAddThenList() => AddThenList("BS_Credit", "TxtSubName", "学分", Random.Shared.Next(1000, 10000).ToString(), comment: true);

    [Fact]
    public void SubTerminationAddThenList()
    {
        var b = Open("BS_SubTermination");
        var r = Random.Shared;
        string start = $"{r.Next(2100, 2900)}-{r.Next(1, 13):00}-{r.Next(1, 29):00}", end = $"{r.Next(2900, 3000)}-{r.Next(1, 13):00}-{r.Next(1, 29):00}";
        b.Post("Button1");
        b.Post("BT_Add", new() { ["TxtDateStart"] = start, ["TxtDateEnd"] = end, ["DDLState"] = "Y", ["TxtComment"] = "秋季报名" });
        Assert.Equal("添加报名时间成功[" + start + "~" + end + "]", Msg(b));
        b.Post("Button2");
        Assert.Contains("<td>" + end + "</td>", RowHtml(b, Row(b, start)));
    }

    [Fact]
    public void SubNameAddThenList()
    {
        var b = Browser.Admin();
        var (subject, type, name) = (Browser.Unique("领域"), Browser.Unique("类型"), Browser.Unique("课程"));
        AddCourseName(b, subject, type, name);
        Assert.Equal("添加课程名称成功[" + name + "]", Msg(b));
        b.Post("BtMenuList");
        var row = RowHtml(b, Row(b, name));
        Assert.Contains(subject, row);
        Assert.Contains(type, row);
    }

    [Fact]
    public void ClassAddThenList()
    {
        var b = Browser.Admin();
        var (grade, cls) = (Browser.Unique("年级"), Browser.Unique("班"));
        AddClass(b, grade, cls);
        Assert.Equal("添加班级名称成功[" + cls + "]", Msg(b));
        b.Post("BtMenuList");
        Assert.Contains(grade, RowHtml(b, Row(b, cls)));
    }

    // The fixed options: disable the last one of each list, see it, and enable it again at once (the course
    // pages offer only the enabled course properties and textbook options, and other tests take the first).
    [Fact] public void SexDisableEnable() => DisableEnable("BS_Sex", "保密/不限", "编辑性别成功,ID[2]");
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
        AddP(b, "TxtSubName", first);
        Assert.Equal("学期[" + first + "]已存在，不允許添加", AddP(b, "TxtSubName", first));
        AddP(b, "TxtSubName", second);
        Update(b, Row(b, second), newName: first);
        Assert.Equal("学期[" + first + "]重复，编辑失败", Msg(b));
    }

    [Fact]
    public void EmptyNameIsRefused()
    {
        var b = Open("BS_SchTime");
        Assert.Equal("请输入学期", AddP(b, "TxtSubName", ""));
        var name = Browser.Unique("学期");
        AddP(b, "TxtSubName", name);
        Update(b, Row(b, name), newName: "");
        Assert.Equal("请输入学期", Msg(b));
        b.Get("Admin/BS_SchTime.aspx");
        Assert.True(Row(b, name) >= 0, "the term keeps its name");
    }

    // The course and the student are made through their own pages (ReleaseSub, admin Student), with the
    // teacher and people tests' helpers (TeaStu, People).
    [Fact]
    public void DeleteIsRefusedWhileInUse()
    {
        var b = Open("BS_SchTime");
        var term = Browser.Unique("学期");
        AddP(b, "TxtSubName", term);
        var (tea, _) = TeaStu.NewTeacher();
        Assert.StartsWith("添加我的选课成功", TeaStu.Release(TeaStu.SignIn(tea, TeaStu.Password, teacher: true), new Course(term, Browser.Unique("课"))));
        b.Get("Admin/BS_SchTime.aspx");
        Command(b, "Delete$" + Row(b, term));
        Assert.Equal("刪除一个学期失败[" + term + "],其下有选课", Msg(b));

        var cls = People.MakeClass(b);
        People.AddStudent(b, cls);
        b.Get("Admin/BS_Class.aspx");
        Command(b, "Delete$" + Row(b, cls.Class));
        Assert.Equal("刪除一个班级失败[" + cls.Class + "],其下有学生", Msg(b));

        // a grade with a class: refused, then deleted once its class is gone
        var (grade, empty) = (Browser.Unique("年级"), Browser.Unique("班"));
        AddClass(b, grade, empty);
        b.Get("Admin/BS_Grade.aspx");
        Command(b, "Delete$" + Row(b, grade));
        Assert.Equal("刪除一个年级失败[" + grade + "],其下有班级", Msg(b));
        b.Get("Admin/BS_Class.aspx");
        Command(b, "Delete$" + Row(b, empty));
        Assert.Equal("刪除一个班级成功[" + empty + "]", Msg(b));
        b.Get("Admin/BS_Grade.aspx");
        Command(b, "Delete$" + Row(b, grade));
        Assert.Equal("刪除一个年级成功[" + grade + "]", Msg(b));
    }

    [Fact]
    public void PeriodThatIsNotANumberIsRefused()
    {
        var b = Open("BS_Period");
        Assert.Equal("请正确输入学时", AddP(b, "TxtSubName", "12节", comment: true));
        Assert.Equal(-1, Row(b, "12节"));
    }

    // ------------------------------------------------------------ helpers

    static Browser Open(string page)
    {
        var b = Browser.Admin();
        b.Get("Admin/" + page + ".aspx");
        return b;
    }

    /// <summary>On a page with the list panel (Button1) and the add panel (BT_Add, Button2): adds a row, returns the message.</summary>
    static string AddP(Browser b, string box, string name, bool comment = false)
    {
        b.Post("Button1");
        var set = new Dictionary<string, string> { [box] = name, ["DDLState"] = "Y" };
        if (comment) set["TxtComment"] = "测试备注";
        b.Post("BT_Add", set);
        var msg = Msg(b);
        b.Post("Button2");
        return msg;
    }

    static void AddThenList(string page, string box, string label, string name, bool comment = false)
    {
        var b = Open(page);
        Assert.Equal("添加" + label + "成功[" + name + "]", AddP(b, box, name, comment));
        Assert.True(Row(b, name) >= 0, name + " is listed on " + page);
    }

    static void DisableEnable(string page, string option, string message)
    {
        var b = Open(page);
        try
        {
            Update(b, Row(b, option), state: "N");
            Assert.Equal(message, Msg(b));
            Assert.Contains("<td>N</td>", RowHtml(b, Row(b, option)));
        }
        finally
        {
            Update(b, Row(b, option), state: "Y");
        }
        Assert.Equal(message, Msg(b));
        Assert.Contains("<td>Y</td>", RowHtml(b, Row(b, option)));
    }

    static void AddCourseName(Browser b, string subject, string type, string name)
    {
        b.Get("Admin/BS_Subject.aspx");
        AddP(b, "TxtSubName", subject, comment: true);
        b.Get("Admin/BS_SubType.aspx");
        AddP(b, "TxtSubName", type, comment: true);
        b.Get("Admin/BS_SubName.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_Add", new()
        {
            ["TxtSubName_Add"] = name, ["DDLSubject_Add"] = Option(b, "DDLSubject_Add", subject),
            ["DDLSubType_Add"] = Option(b, "DDLSubType_Add", type), ["DDLState_Add"] = "Y", ["TxtComment_Add"] = "测试课程",
        });
    }

    static void AddClass(Browser b, string grade, string cls)
    {
        b.Get("Admin/BS_Grade.aspx");
        AddP(b, "TxtGradeName", grade);
        b.Get("Admin/BS_Class.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_Add", new() { ["DDLGradeName_Add"] = Option(b, "DDLGradeName_Add", grade), ["TxtClassName_Add"] = cls, ["DDLState_Add"] = "Y" });
    }

    static string Msg(Browser b) =>
        WebUtility.HtmlDecode(Regex.Match(b.Html, "id=\"[^\"]*LabMsg\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);

    static string Option(Browser b, string select, string text)
    {
        var list = Regex.Match(b.Html, "<select[^>]*name=\"[^\"]*" + select + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
        return Regex.Match(list, "<option[^>]*value=\"([^\"]*)\"[^>]*>" + Regex.Escape(text) + "</option>").Groups[1].Value;
    }

    /// <summary>The grid's unique name, as its links post it back.</summary>
    static string Grid(Browser b) =>
        Regex.Match(WebUtility.HtmlDecode(b.Html), @"__doPostBack\('([^']*GridView1)'").Groups[1].Value;

    /// <summary>A grid command (Edit$i, Delete$i, Page$n...), as its link posts it.</summary>
    static void Command(Browser b, string argument, Dictionary<string, string> set = null)
    {
        set ??= new();
        set["__EVENTTARGET"] = Grid(b);
        set["__EVENTARGUMENT"] = argument;
        b.Post(null, set);
    }

    static IEnumerable<(int Index, string Html)> Rows(Browser b)
    {
        foreach (Match m in Regex.Matches(b.Html, "<tr[^>]*>((?:(?!</tr>).)*)</tr>", RegexOptions.Singleline))
        {
            var edit = Regex.Match(m.Value, @"Edit\$(\d+)");
            if (edit.Success) yield return (int.Parse(edit.Groups[1].Value), WebUtility.HtmlDecode(m.Value));
        }
    }

    /// <summary>The index on its page of the grid row showing text, paging the grid from its first page; -1 if none.</summary>
    static int Row(Browser b, string text)
    {
        if (Regex.IsMatch(b.Html, @"Page\$1\D")) Command(b, "Page$1");
        for (int page = 1; ; page++)
        {
            foreach (var r in Rows(b)) if (r.Html.Contains(">" + text + "<")) return r.Index;
            if (!Regex.IsMatch(b.Html, @"Page\$" + (page + 1) + @"\D")) return -1;
            Command(b, "Page$" + (page + 1));
        }
    }

    static string RowHtml(Browser b, int index)
    {
        foreach (var r in Rows(b)) if (r.Index == index) return r.Html;
        throw new Exception("no grid row " + index + " on " + b.Url);
    }

    /// <summary>Edits grid row i in place: the name in the row's first text box, the state in DDLState.</summary>
    static void Update(Browser b, int i, string newName = null, string state = null)
    {
        Command(b, "Edit$" + i);
        var set = new Dictionary<string, string>();
        if (newName != null)
        {
            var box = Regex.Match(b.Html, "<input[^>]*name=\"([^\"]*GridView1[^\"]*)\"[^>]*type=\"text\"|<input[^>]*type=\"text\"[^>]*name=\"([^\"]*GridView1[^\"]*)\"");
            set[WebUtility.HtmlDecode(box.Groups[1].Success ? box.Groups[1].Value : box.Groups[2].Value)] = newName;
        }
        if (state != null) set["DDLState"] = state;
        // the row's own Update link, as a browser posts it
        set["__EVENTTARGET"] = Regex.Match(WebUtility.HtmlDecode(b.Html), @"__doPostBack\('([^']*)',''\)"">更新</a>").Groups[1].Value;
        set["__EVENTARGUMENT"] = "";
        b.Post(null, set);
    }
}
