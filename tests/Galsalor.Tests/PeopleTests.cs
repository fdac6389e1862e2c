using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Galsalor.Tests;

/// <summary>Admin people pages (issue 7): teachers, head teachers, students, barred students, Excel import.</summary>
public class PeopleTests
{
    [Fact]
    public void TeacherIsAddedListedSearchedEditedAndDeleted()
    {
        var b = Browser.Admin();
        var (uid, name) = (Browser.Unique("t"), Browser.Unique("老师"));
        People.AddTeacher(b, uid, name);
        b.Post("BtMenuList");
        b.Has(uid);

        b.Post("BtSearch", new() { ["TxtSearchUser"] = name });
        b.Has("当前共有资料数：1").Has(uid);
        b.Cmd("Edit$0");
        b.Cmd("Update$0", new() { ["TxtUserName"] = name + "甲", ["TxtIDCard"] = "110101199001010011" });
        b.Has($"编辑老师成功[{uid},{name}甲]").Has("110101199001010011");

        b.Post("BtMenuEdit", new() { ["CheckSelect"] = "on" });
        Assert.Equal(uid, b.Field("TxtUserID_Edit"));
        b.Post("BT_Edit", new() { ["TxtUserName_Edit"] = name, ["TxtPosition_Edit"] = "教研组长" });
        b.Has($"编辑老师成功[{uid}]");

        b.Post("BtMenuList");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = name });
        b.Has(uid);
        b.Post("BtMenuDel", new() { ["CheckSelect"] = "on" });
        b.Has("删除[1]笔数据成功");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = name });
        b.Has("当前无资料");
    }

    [Fact]
    public void TeacherRulesDuplicateAccountAndHeadTeacherPostRefused()
    {
        var b = Browser.Admin();
        var (uid, name) = (Browser.Unique("t"), Browser.Unique("老师"));
        People.AddTeacher(b, uid, name);
        b.Post("BT_Add", new()
        {
            ["TxtUserID_Add"] = uid, ["TxtUserName_Add"] = "另一位", ["TxtPassword_ADD"] = "pw123456",
            ["TxtIDCard_Add"] = "110101199001010099", ["DDLState_Add"] = "Y",
        });
        b.Has($"老师账号[{uid}]已存在，不允許添加");

        var cls = People.MakeClass(b);
        People.MakeHeadTeacher(b, name, cls);
        b.Get("Admin/Teacher.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = name });
        b.Post("BtMenuDel", new() { ["CheckSelect"] = "on" });
        b.Has("删除老师失败[ID:").Has("],其有班主任信息");
    }

    [Fact]
    public void HeadTeacherIsAssignedEditedAndDeleted()
    {
        var b = Browser.Admin();
        var (uid, name) = (Browser.Unique("t"), Browser.Unique("班主任"));
        People.AddTeacher(b, uid, name);
        var cls = People.MakeClass(b);

        b.Get("Admin/BS_Teacher.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_FindTea", new() { ["TxtSearch"] = "没有这个人" });
        b.Has("不存在老师姓名[没有这个人]");
        People.MakeHeadTeacher(b, name, cls);
        b.Post("BT_Add", new() { ["DDLTeaName_Add"] = b.Opt("DDLTeaName_Add", name), ["DDLClassName_Add"] = cls.ClassID, ["DDLState_Add"] = "Y" });
        b.Has($"老师[{uid}-{name}]已是当前班级班主任，不允許重复");

        b.Post("BtMenuList");
        var row = b.Row(name);
        b.Has(cls.Class).Has(cls.Grade);
        b.Cmd("Edit$" + row);
        b.Cmd("Update$" + row, new() { ["TxtComment"] = "高一班主任", ["DDLState"] = "N" });
        b.Has($"编辑班主任成功[{name}]");
        Assert.Contains("高一班主任", b.RowHtml(name));

        b.Cmd("Delete$" + b.Row(name));
        b.Has("刪除一个班主任成功");
        Assert.DoesNotContain(name, b.Html);
    }

    [Fact]
    public void StudentIsListedByClassSearchedAddedEditedAndDeleted()
    {
        var b = Browser.Admin();
        var cls = People.MakeClass(b);
        var s = People.AddStudent(b, cls);

        b.Get("Admin/Student.aspx");
        b.Post(null, new() { ["DDLGrade"] = cls.GradeID }, "DDLGrade");
        b.Post("BtSearch", new() { ["DDLClass"] = cls.ClassID });
        b.Has("当前共有资料数：1").Has(s.UserID).Has(s.Name).Has(cls.Class);

        b.Post("BtSearch", new() { ["TxtSearchUser"] = s.Number });
        b.Has(s.UserID);
        b.Cmd("Edit$0");
        b.Cmd("Update$0", new() { ["TxtStuName"] = s.Name + "乙", ["DDLStuSex"] = "0" });
        b.Has("编辑学生成功[").Has($",{s.Name}乙]");
        Assert.Contains("女", b.RowHtml(s.UserID));

        b.Post("BtMenuEdit", new() { ["CheckSelect"] = "on" });
        Assert.Equal(s.UserID, b.Field("TxtUserID_Edit"));
        b.Post("BT_Edit", new() { ["TxtStuName_Edit"] = s.Name, ["TxtStuHobby_Edit"] = "篮球", ["DDLState_Edit"] = "Y" });
        b.Has($"编辑学生账号成功[{s.UserID},{s.Name}]");

        b.Post("BtMenuList");
        b.Has(s.Name);
        b.Post("BtMenuDel", new() { ["CheckSelect"] = "on" });
        b.Has("删除[1]笔数据成功");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = s.Number });
        b.Has("当前无资料");
    }

    [Fact]
    public void StudentIsBarredFromOneCourseOrFromAllAndTheBarIsEditedAndDeleted()
    {
        var b = Browser.Admin();
        var cls = People.MakeClass(b);
        var (one, all) = (People.AddStudent(b, cls), People.AddStudent(b, cls));
        var course = People.MakeSubName(b);

        b.Get("Admin/BS_UnSignStu.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_FindStu", new() { ["TxtSearch"] = one.Name });
        b.Post("BT_Add", new() { ["DDLSubName_Add"] = b.Opt("DDLSubName_Add", course), ["TxtComment_Add"] = "缺课太多" });
        b.Has($"添加禁选学生成功[{one.UserID}-{one.Name}]");
        b.Post(null, new() { ["ChkSub"] = "on" }, "ChkSub");
        Assert.DoesNotContain("DDLSubName_Add", b.Html);
        b.Post("BT_Add");
        b.Has($"学生[{one.UserID}-{one.Name}]已有禁选课程，请先取消禁选课程再设置禁选所有");

        b.Post("BT_FindStu", new() { ["TxtSearch"] = all.Name });
        b.Post("BT_Add");
        b.Has($"添加禁选学生成功[{all.UserID}-{all.Name}]");

        b.Post("BtMenuList");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = all.UserID });
        b.Has("当前共有资料数：1").Has("*禁选所有课程*");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = one.UserID });
        b.Has(course);
        b.Cmd("Edit$0");
        b.Cmd("Update$0", new() { ["TxtComment"] = "已补课，保留一学期" });
        b.Has($"编辑禁选资料成功[{one.UserID}-{one.Name}]").Has("已补课，保留一学期");
        b.Cmd("Delete$0");
        b.Has($"刪除一个禁选资料成功[{one.Name}]");
    }

    [Fact]
    public void TeachersAreImportedFromAnXlsxFile()
    {
        var b = Browser.Admin();
        var (a, c) = (Browser.Unique("x"), Browser.Unique("x"));
        var (na, nc) = (Browser.Unique("导入"), Browser.Unique("导入"));
        b.Get("Admin/BS_Upload.aspx");
        b.Has("1/2");
        b.PostFile("btnUp", "FileUploadExcel", Browser.Unique("tea") + ".xlsx", People.Xlsx(
            new[] { "序号", "账号", "姓名", "密码", "身份证" },
            new[] { "1", a, na, "pw1", "110101198001010001" },
            new[] { "2", c, nc, "pw2", "110101198001010002" }), new() { ["UpType"] = "Rbt2" });
        b.Has("文件读取成功,共有行数 2").Has("2/2").Has(na).Has(nc);
        b.Post("btnSave");
        b.Has("所有资料保存成功");

        b.Get("Admin/Teacher.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = na });
        b.Has(a);
    }

    [Fact]
    public void StudentsAreImportedIntoTheChosenClass()
    {
        var b = Browser.Admin();
        var cls = People.MakeClass(b);
        var (u1, u2) = (Browser.Unique("x"), Browser.Unique("x"));
        var n1 = Browser.Unique("学生");
        b.Get("Admin/BS_Upload.aspx");
        b.PostFile("btnUp", "FileUploadExcel", Browser.Unique("stu") + ".xlsx", People.Xlsx(
            new[] { "序号", "账号", "姓名", "学号", "考号", "身份证", "性别" },
            new[] { "1", u1, n1, u1 + "n", u1 + "e", u1 + "c", "男" },
            new[] { "2", u2, "王五", u2 + "n", u2 + "e", u2 + "c", "女" }), new() { ["UpType"] = "Rbt1" });
        b.Has("文件读取成功,共有行数 2");
        b.Post(null, new() { ["DDLGradeID_Add"] = cls.GradeID }, "DDLGradeID_Add");
        b.Post("btnSave", new() { ["DDLSchAreaID_Add"] = cls.AreaID, ["DDLGroupID_Add"] = cls.GroupID, ["DDLClassID_Add"] = cls.ClassID });
        b.Has("所有资料保存成功");

        b.Get("Admin/Student.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = u1 + "n" });
        b.Has(n1).Has(cls.Class).Has("男");
    }

    [Fact]
    public void ImportRulesDuplicateAccountInTheSheetAndOtherFileTypesRefused()
    {
        var b = Browser.Admin();
        var a = Browser.Unique("x");
        b.Get("Admin/BS_Upload.aspx");
        b.PostFile("btnUp", "FileUploadExcel", Browser.Unique("dup") + ".xlsx", People.Xlsx(
            new[] { "序号", "账号", "姓名", "密码", "身份证" },
            new[] { "1", a, "张三", "pw1", "110101198001010001" },
            new[] { "2", a, "李四", "pw2", "110101198001010002" }), new() { ["UpType"] = "Rbt2" });
        b.Post("btnSave");
        b.Has("序号[1]的账号和序号[2]重复");

        b.Get("Admin/BS_Upload.aspx");
        var txt = Browser.Unique("list") + ".txt";
        b.PostFile("btnUp", "FileUploadExcel", txt, Encoding.UTF8.GetBytes(new string('x', 200)), new() { ["UpType"] = "Rbt2" });
        b.Has("不允许上传其他类型的文件：" + txt);
    }
}

/// <summary>Page helpers shared by the people and course tests.</summary>
public static class People
{
    public record Cls(string Grade, string GradeID, string Class, string ClassID, string AreaID, string GroupID);
    public record Stu(string UserID, string Name, string Number);

    /// <summary>Fails with the page's message when the page does not show text.</summary>
    public static Browser Has(this Browser b, string text)
    {
        Assert.True(b.Html.Contains(text), $"expected [{text}] on {b.Url}; LabMsg [{b.Msg()}]\n{Regex.Replace(b.Html, "<input type=\"hidden\"[^>]*>", "")}");
        return b;
    }

    public static string Msg(this Browser b) =>
        WebUtility.HtmlDecode(Regex.Match(b.Html, "id=\"[^\"]*LabMsg\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);

    /// <summary>The value of the option whose text contains text, in the select whose name ends with id.</summary>
    public static string Opt(this Browser b, string id, string text)
    {
        var sel = Regex.Match(b.Html, "<select[^>]*name=\"" + Regex.Escape(b.Name(id)) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
        var opt = Regex.Matches(sel.Groups[1].Value, "<option[^>]*value=\"([^\"]*)\"[^>]*>([^<]*)</option>")
            .FirstOrDefault(m => WebUtility.HtmlDecode(m.Groups[2].Value).Contains(text));
        Assert.True(opt != null, $"no option [{text}] in {id} on {b.Url}: {sel.Value}");
        return WebUtility.HtmlDecode(opt.Groups[1].Value);
    }

    public static string Field(this Browser b, string id) => b.FormFields()[b.Name(id)];

    static string[] DataRows(Browser b)
    {
        var grid = Regex.Match(b.Html, "<table[^>]*id=\"[^\"]*GridView1\".*?</table>", RegexOptions.Singleline).Value;
        return Regex.Matches(grid, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Select(m => m.Value).Where(r => !r.Contains("<th")).ToArray();
    }

    /// <summary>The index of the grid's data row that shows text.</summary>
    public static int Row(this Browser b, string text)
    {
        var i = Array.FindIndex(DataRows(b), r => r.Contains(text));
        Assert.True(i >= 0, $"no row [{text}] on {b.Url}: {b.Msg()}");
        return i;
    }

    public static string RowHtml(this Browser b, string text) => DataRows(b)[b.Row(text)];

    /// <summary>Posts a grid command (Edit$i, Update$i, Delete$i) as the grid's links do.</summary>
    public static Browser Cmd(this Browser b, string argument, System.Collections.Generic.Dictionary<string, string> set = null)
    {
        set ??= new();
        var html = WebUtility.HtmlDecode(b.Html);
        if (argument.StartsWith("Update$")) // the edit row's update link posts itself back
            (set["__EVENTTARGET"], set["__EVENTARGUMENT"]) = (Regex.Match(html, @"__doPostBack\('([^']*GridView1\$[^']*)',''\)").Groups[1].Value, "");
        else
            (set["__EVENTTARGET"], set["__EVENTARGUMENT"]) = (Regex.Match(html, @"__doPostBack\('([^']*GridView1)'").Groups[1].Value, argument);
        b.Post(null, set);
        return b;
    }

    static void Add(Browser b, string page, string show, string add, System.Collections.Generic.Dictionary<string, string> set, string ok)
    {
        b.Get("Admin/" + page);
        b.Post(show);
        b.Post(add, set);
        b.Has(ok);
    }

    /// <summary>A new grade with a class, a campus and a course group, made through the base-data pages.</summary>
    public static Cls MakeClass(Browser b)
    {
        var (g, c, a, p) = (Browser.Unique("年级"), Browser.Unique("班"), Browser.Unique("校区"), Browser.Unique("组"));
        Add(b, "BS_Grade.aspx", "Button1", "BT_Add", new() { ["TxtGradeName"] = g, ["DDLState"] = "Y" }, $"添加年级名称成功[{g}]");
        Add(b, "BS_SchArea.aspx", "Button1", "BT_Add", new() { ["TxtSchAreaName"] = a, ["DDLState"] = "Y" }, $"添加校区代码成功[{a}]");
        Add(b, "BS_Group.aspx", "Button1", "BT_Add", new() { ["TxtSchAreaName"] = p, ["DDLState"] = "Y" }, $"添加开课组/系成功[{p}]");
        b.Get("Admin/BS_Class.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_Add", new() { ["TxtClassName_Add"] = c, ["DDLGradeName_Add"] = b.Opt("DDLGradeName_Add", g), ["DDLState_Add"] = "Y" });
        b.Has($"添加班级名称成功[{c}]");

        b.Get("Admin/Student.aspx");
        b.Post("BtMenuAdd");
        var gid = b.Opt("DDLGradeID_Add", g);
        b.Post(null, new() { ["DDLGradeID_Add"] = gid }, "DDLGradeID_Add");
        return new Cls(g, gid, c, b.Opt("DDLClassID_Add", c), b.Opt("DDLSchAreaID_Add", a), b.Opt("DDLGroupID_Add", p));
    }

    /// <summary>A new course name (BS_SubName) with its learning area and course type.</summary>
    public static string MakeSubName(Browser b)
    {
        var (j, t, n) = (Browser.Unique("领域"), Browser.Unique("类型"), Browser.Unique("课程"));
        Add(b, "BS_Subject.aspx", "Button1", "BT_Add", new() { ["TxtSubName"] = j, ["DDLState"] = "Y" }, $"添加学习领域成功[{j}]");
        Add(b, "BS_SubType.aspx", "Button1", "BT_Add", new() { ["TxtSubName"] = t, ["DDLState"] = "Y" }, $"添加课程类型成功[{t}]");
        b.Get("Admin/BS_SubName.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_Add", new()
        {
            ["TxtSubName_Add"] = n, ["DDLSubject_Add"] = b.Opt("DDLSubject_Add", j), ["DDLSubType_Add"] = b.Opt("DDLSubType_Add", t), ["DDLState_Add"] = "Y",
        });
        b.Has($"添加课程名称成功[{n}]");
        return n;
    }

    public static void AddTeacher(Browser b, string uid, string name, string password = "pw123456")
    {
        b.Get("Admin/Teacher.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_Add", new()
        {
            ["TxtUserID_Add"] = uid, ["TxtUserName_Add"] = name, ["TxtPassword_ADD"] = password,
            ["TxtIDCard_Add"] = "110101199001010011", ["TxtEducation_Add"] = "本科", ["DDLState_Add"] = "Y",
        });
        b.Has($"添加老师账号成功[{uid},{name}]");
    }

    public static void MakeHeadTeacher(Browser b, string teacherName, Cls cls)
    {
        b.Get("Admin/BS_Teacher.aspx");
        b.Post("BtMenuAdd");
        b.Post("BT_FindTea", new() { ["TxtSearch"] = teacherName });
        var tid = b.Opt("DDLTeaName_Add", teacherName);
        b.Post(null, new() { ["DDLTeaName_Add"] = tid, ["DDLGradeName_Add"] = cls.GradeID }, "DDLGradeName_Add");
        b.Post("BT_Add", new() { ["DDLTeaName_Add"] = tid, ["DDLClassName_Add"] = cls.ClassID, ["DDLState_Add"] = "Y" });
        b.Has("添加班主任成功[").Has(teacherName);
    }

    public static Stu AddStudent(Browser b, Cls cls, string password = "pw123456")
    {
        var s = new Stu(Browser.Unique("s"), Browser.Unique("学生"), Browser.Unique("n"));
        b.Get("Admin/Student.aspx");
        b.Post("BtMenuAdd");
        b.Post(null, new() { ["DDLGradeID_Add"] = cls.GradeID }, "DDLGradeID_Add");
        b.Post("BT_Add", new()
        {
            ["TxtUserID_Add"] = s.UserID, ["TxtStuName_Add"] = s.Name, ["TxtStuNumber_Add"] = s.Number,
            ["TxtStuExamNumber_Add"] = s.Number + "e", ["TxtIDCard_Add"] = s.Number + "c", ["TxtPassword_ADD"] = password,
            ["TxtStuAge_Add"] = "16", ["DDLStuSex_Add"] = "1", ["DDLSchAreaID_Add"] = cls.AreaID, ["DDLGroupID_Add"] = cls.GroupID,
            ["DDLClassID_Add"] = cls.ClassID, ["TxtStuFinishDate_Add"] = "2024-07-01", ["DDLState_Add"] = "Y",
        });
        b.Has($"添加学生账号成功[{s.UserID},{s.Name}]");
        return s;
    }

    /// <summary>A minimal OpenXML workbook: one sheet, every cell an inline string.</summary>
    public static byte[] Xlsx(params string[][] rows)
    {
        const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        var sheet = new StringBuilder("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
        for (int r = 0; r < rows.Length; r++)
        {
            sheet.Append($"<row r=\"{r + 1}\">");
            for (int c = 0; c < rows[r].Length; c++)
                sheet.Append($"<c r=\"{(char)('A' + c)}{r + 1}\" t=\"inlineStr\"><is><t>{WebUtility.HtmlEncode(rows[r][c])}</t></is></c>");
            sheet.Append("</row>");
        }
        sheet.Append("</sheetData></worksheet>");
        var parts = new (string, string)[]
        {
            ("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                + "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>"),
            ("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                + $"<Relationship Id=\"rId1\" Type=\"{rel}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>"),
            ("xl/workbook.xml", $"<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"{rel}\">"
                + "<sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>"),
            ("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                + $"<Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>"),
            ("xl/worksheets/sheet1.xml", sheet.ToString()),
        };
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var (path, xml) in parts)
                using (var w = new StreamWriter(zip.CreateEntry(path).Open(), new UTF8Encoding(false)))
                    w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
        return ms.ToArray();
    }
}
