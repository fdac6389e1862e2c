using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Galsalor.Tests;

/// <summary>A class in its own grade, with a campus and a course group: names, and the ids the student pages post.</summary>
public record Cls(string Grade, string GradeID, string Class, string ClassID, string AreaID, string GroupID);

/// <summary>
/// A student account; Number is what is posted as the student number and searched by.
/// </summary>
public record Stu(string UserID, string Name, string Number);

/// <summary>A course a teacher opens at ReleaseSub, by default of the shared course name, place and grade;
/// slots are "weekday:period"; its scores are credits (C) or ranks (R).</summary>
public record Course(string Term, string Title)
{
    public string SubName { get; init; } = Fixtures.SubName;
    public string Place { get; init; } = Fixtures.Place;
    public string[] Grades { get; init; } = { Fixtures.Class.Grade };
    public string[] Slots { get; init; } = { "1:1" };
    /// <summary>
    /// Start is a day back and End a month ahead, so applications are open when the tests run.
    /// </summary>
    public DateTime Start { get; init; } = DateTime.Now.AddDays(-1);
    public DateTime End { get; init; } = DateTime.Now.AddDays(30);
    public DateTime Exam { get; init; } = DateTime.Now.AddDays(60);
    /// <summary>
    /// Quantity and Sex are posted as given to TxtStuQuantity and DDLSexID.
    /// </summary>
    public string Quantity { get; init; } = "30";
    public string Sex { get; init; } = "2";
    public string EndType { get; init; } = "C";
}

/// <summary>The rows the tests need, made as an admin makes them, through the admin pages, in one admin session (the
/// tests run one at a time); the teacher and student sign-in; opening, approving and applying for a course.</summary>
public static class Fixtures
{
    public const string Password = "pass1234";
    /// <summary>
    /// Made lazily on first use and shared by every test. This relies on the tests running one at a
    /// time.
    /// </summary>
    static Browser admin;
    static Cls cls;
    static string grade2, place, place2, subName;

    /// <summary>The admin session the rows are made in (admin-page tests may drive it too).</summary>
    public static Browser Admin => admin ??= Browser.Admin();

    // shared rows, made at first use
    public static Cls Class => cls ??= NewClass();
    public static string Grade2 => grade2 ??= Add("BS_Grade", "TxtGradeName", Browser.Unique("年级"));
    public static string Place => place ??= Add("BS_SchPlace", "TxtSubName", Browser.Unique("教室"));
    public static string Place2 => place2 ??= Add("BS_SchPlace", "TxtSubName", Browser.Unique("教室"));
    public static string SubName => subName ??= NewSubName().Name;

    /// <summary>Adds a row at a base-data page by its name box; the name.</summary>
    public static string Add(string page, string box, string name)
    {
        Admin.Get("Admin/" + page + ".aspx");
        // The whole message must match, so a page that adds under a changed name fails here.
        Assert.Matches("^添加.*成功\\[" + Regex.Escape(name) + "\\]$", Admin.AddP(box, name));
        return name;
    }

    public static string NewTerm() => Add("BS_SchTime", "TxtSubName", Browser.Unique("学期"));

    public static Cls NewClass()
    {
        // The group is added at BS_Group through a box named TxtSchAreaName. The name stands as
        // the page uses it.
        var (g, a, p, c) = (Add("BS_Grade", "TxtGradeName", Browser.Unique("年级")), Add("BS_SchArea", "TxtSchAreaName", Browser.Unique("校区")),
            Add("BS_Group", "TxtSchAreaName", Browser.Unique("组")), Browser.Unique("班"));
        var b = Admin.Get("Admin/BS_Class.aspx").Post("BtMenuAdd");
        b.Post("BT_Add", new() { ["TxtClassName_Add"] = c, ["DDLGradeName_Add"] = b.Option("DDLGradeName_Add", g), ["DDLState_Add"] = "Y" });
        b.Has($"添加班级名称成功[{c}]");
        // The class's IDs are read off the student add form, where they are posted as option
        // values.
        b.Get("Admin/Student.aspx").Post("BtMenuAdd");
        var gid = b.Option("DDLGradeID_Add", g);
        // The grade postback must come first; until it runs, DDLClassID_Add doesn't list this
        // grade's classes.
        b.Post(null, new() { ["DDLGradeID_Add"] = gid }, "DDLGradeID_Add");
        return new Cls(g, gid, c, b.Option("DDLClassID_Add", c), b.Option("DDLSchAreaID_Add", a), b.Option("DDLGroupID_Add", p));
    }

    /// <summary>A new course name (BS_SubName) with a new learning area and course type.</summary>
    public static (string Name, string Subject, string Type) NewSubName()
    {
        var (j, t, n) = (Add("BS_Subject", "TxtSubName", Browser.Unique("领域")), Add("BS_SubType", "TxtSubName", Browser.Unique("类型")), Browser.Unique("课程"));
        var b = Admin.Get("Admin/BS_SubName.aspx").Post("BtMenuAdd");
        b.Post("BT_Add", new()
        {
            ["TxtSubName_Add"] = n, ["DDLSubject_Add"] = b.Option("DDLSubject_Add", j), ["DDLSubType_Add"] = b.Option("DDLSubType_Add", t), ["DDLState_Add"] = "Y",
        });
        b.Has($"添加课程名称成功[{n}]");
        return (n, j, t);
    }

    /// <summary>A new teacher account (password <see cref="Password"/>): UserID and name.</summary>
    public static (string ID, string Name) NewTeacher()
    {
        var (id, name) = (Browser.Unique("tea"), Browser.Unique("老师"));
        var b = Admin.Get("Admin/Teacher.aspx").Post("BtMenuAdd");
        b.Post("BT_Add", new()
        {
            ["TxtUserID_Add"] = id, ["TxtUserName_Add"] = name, ["TxtPassword_ADD"] = Password, ["TxtIDCard_Add"] = "110101199001010011", ["DDLState_Add"] = "Y",
        });
        b.Has($"添加老师账号成功[{id},{name}]");
        return (id, name);
    }

    /// <summary>A new student account (password <see cref="Password"/>) in the class, by default the shared one; sex 0 女, 1 男.</summary>
    public static Stu NewStudent(Cls c = null, string sex = "1")
    {
        // When no class is given, the student goes into the shared class, making it on first use.
        c ??= Class;
        var s = new Stu(Browser.Unique("stu"), Browser.Unique("学生"), Browser.Unique("n"));
        var b = Admin.Get("Admin/Student.aspx").Post("BtMenuAdd");
        // Posts the grade first so the class dropdown holds c.ClassID before BT_Add.
        b.Post(null, new() { ["DDLGradeID_Add"] = c.GradeID }, "DDLGradeID_Add");
        b.Post("BT_Add", new()
        {
            ["TxtUserID_Add"] = s.UserID, ["TxtStuName_Add"] = s.Name, ["TxtStuNumber_Add"] = s.Number, ["TxtStuExamNumber_Add"] = s.Number + "e",
            ["TxtIDCard_Add"] = s.Number + "c", ["TxtPassword_ADD"] = Password, ["TxtStuAge_Add"] = "16", ["DDLStuSex_Add"] = sex,
            ["DDLSchAreaID_Add"] = c.AreaID, ["DDLGroupID_Add"] = c.GroupID, ["DDLClassID_Add"] = c.ClassID,
            ["TxtStuFinishDate_Add"] = "2024-07-01", ["DDLState_Add"] = "Y",
        });
        b.Has($"添加学生账号成功[{s.UserID},{s.Name}]");
        return s;
    }

    /// <summary>Makes the teacher (found by name) head teacher of the class at BS_Teacher.</summary>
    public static void HeadTeacher(string teacherName, Cls c)
    {
        var b = Admin.Get("Admin/BS_Teacher.aspx").Post("BtMenuAdd");
        // The teacher dropdown is filled only after searching by name.
        b.Post("BT_FindTea", new() { ["TxtSearch"] = teacherName });
        var tid = b.Option("DDLTeaName_Add", teacherName);
        // The teacher stays selected across the grade postback that fills the class list.
        b.Post(null, new() { ["DDLTeaName_Add"] = tid, ["DDLGradeName_Add"] = c.GradeID }, "DDLGradeName_Add");
        b.Post("BT_Add", new() { ["DDLTeaName_Add"] = tid, ["DDLClassName_Add"] = c.ClassID, ["DDLState_Add"] = "Y" });
        b.Has("添加班主任成功[").Has(teacherName);
    }

    /// <summary>Bars the student from the shared course name at BS_UnSignStu.</summary>
    public static void Bar(Stu s)
    {
        var b = Admin.Get("Admin/BS_UnSignStu.aspx").Post("BtMenuAdd");
        b.Post("BT_FindStu", new() { ["TxtSearch"] = s.Name });
        // The student option's text is "UserID-Name", which keeps two same-named students apart.
        b.Post("BT_Add", new() { ["DDLStuName_Add"] = b.Option("DDLStuName_Add", s.UserID + "-" + s.Name), ["DDLSubName_Add"] = b.Option("DDLSubName_Add", SubName) });
        b.Has("添加禁选学生成功");
    }

    /// <summary>Sets a BS_Config value at the settings page (the page's message tells how it went); the value it had.</summary>
    public static string SetConfig(string code, string value)
    {
        var b = Admin.Get("Admin/BS_Config.aspx").Click(code, "编辑");
        // The old value is read before the update, so a caller can restore it afterwards.
        var old = b.Field("TxtConfigValueEdit");
        b.Click(code, "更新", new() { ["TxtConfigValueEdit"] = value });
        return old;
    }

    /// <summary>Signs in at ~/Login.aspx as a teacher or a student.</summary>
    public static Browser SignIn(string user, bool teacher, string password = Password) =>
        new Browser().Get("Login.aspx").Post("BT_Login", new() { ["RBLUserType"] = teacher ? "Tea" : "Stu", ["TxtUserID"] = user, ["TxtPassWord"] = password });

    /// <summary>The signed-in teacher opens the course at ReleaseSub; the message.</summary>
    public static string Release(Browser tea, Course c)
    {
        tea.Get("Teacher/ReleaseSub.aspx");
        // Invariant culture with a 24-hour pattern keeps the posted text the same on any machine
        // culture.
        const string f = "yyyy-MM-dd HH:mm:ss";
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        var set = new Dictionary<string, string>
        {
            ["TxtSubTitle"] = c.Title, ["DDLSubNameID"] = tea.Option("DDLSubNameID", c.SubName), ["DDLSchTimeID"] = tea.Option("DDLSchTimeID", c.Term),
            ["DDLPlaceID"] = tea.Option("DDLPlaceID", c.Place), ["TxtSubPeriod"] = "32", ["TxtStuQuantity"] = c.Quantity, ["DDLEndType"] = c.EndType,
            ["TxtStuApplyS"] = c.Start.ToString(f, inv), ["TxtStuApplyE"] = c.End.ToString(f, inv), ["TxtExamDate"] = c.Exam.ToString(f, inv), ["DDLSexID"] = c.Sex,
        };
        // Grades are ticked by their labels in CBLGrade.
        foreach (var g in c.Grades) tea.Tick(set, "CBLGrade", g);
        // "2:1" ticks the box labelled 第1节 in CBLWeekDay2: weekday before the colon, period after
        // it.
        foreach (var s in c.Slots) tea.Tick(set, "CBLWeekDay" + s.Split(':')[0], "第" + s.Split(':')[1] + "节");
        return tea.Post("BT_Add", set).Msg();
    }

    /// <summary>The signed-in teacher opens the courses and approves each at ModifySub; the first course's ID.</summary>
    public static string Approved(Browser tea, params Course[] courses)
    {
        foreach (var c in courses)
        {
            Assert.StartsWith("添加我的选课成功", Release(tea, c));
            // The teacher approves each course right after releasing it, so the state change below
            // applies to that row.
            tea.Get("Teacher/ModifySub.aspx").Click(c.Title, "编辑").Click(c.Title, "更新", new() { ["DDLState"] = "Y" });
            Assert.StartsWith("修改选课状态成功", tea.Msg());
        }
        // CourseId reads the current page, and the last ModifySub visit has left the teacher's
        // list open there.
        return CourseId(tea, courses[0].Title);
    }

    /// <summary>A new teacher, signed in, with the courses approved; the first course's ID.</summary>
    public static (Browser Tea, string ID) TeacherWithApprovedCourse(params Course[] courses)
    {
        var tea = SignIn(NewTeacher().ID, teacher: true);
        return (tea, Approved(tea, courses));
    }

    /// <summary>The course ID of the row holding the title, on the teacher's ModifySub list.</summary>
    public static string CourseId(Browser tea, string title) => Regex.Match(tea.RowHtml(title), @"ShowSub\.aspx\?ID=(\d+)").Groups[1].Value;

    /// <summary>The signed-in student applies at ViewSub.aspx?ID=; the message.</summary>
    public static string Apply(Browser stu, string courseId) => stu.Get("Student/ViewSub.aspx?ID=" + courseId).Post("BT_Add").Msg();

    /// <summary>The student applies for the courses and their teacher approves each application at ApplyStu.</summary>
    public static void Enrol(Browser tea, Stu s, params string[] courseIds)
    {
        var stu = SignIn(s.UserID, teacher: false);
        foreach (var id in courseIds)
        {
            Assert.StartsWith("申请课程成功", Apply(stu, id));
            // The application is approved by ticking the student's row, found by name.
            tea.Get("Teacher/ApplyStu.aspx?ID=" + id).Post("BtMenuMan", new() { [tea.Box(s.Name)] = "on", ["DDLState"] = "Y" });
            // Exactly one row must change. A second application from the same student would make
            // the count differ.
            Assert.Equal("操作[1]笔数据状态改为[已核准]成功", tea.Msg());
        }
    }
}
