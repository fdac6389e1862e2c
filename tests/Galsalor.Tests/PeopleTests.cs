/*
 * Exercises the admin pages for teachers, head teachers, students, barred students and spreadsheet
 * import by driving a `Browser` and checking the HTML that each request returns. Each test creates
 * its own unique teachers, classes, students and terms through `Fixtures`, so names and accounts
 * can be searched without clashing with other tests. A `Browser` keeps its current page and form
 * between calls, so each `Post` or `Click` acts on whatever page was last loaded. The `Has` checks
 * return the same browser, which lets the steps chain. The import tests build .xlsx files in
 * memory with `Xlsx`, upload them, and then post a second button to save the rows that were read.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using Xunit;

namespace Galsalor.Tests;

/// <summary>Admin people pages (issue 7): teachers, head teachers, students, barred students, Excel import.</summary>
public class PeopleTests
{
    [Fact]
    public void TeacherIsAddedListedSearchedEditedAndDeleted()
    {
        // The teacher's name is unique, so a search by it matches exactly this one record.
        var (uid, name) = Fixtures.NewTeacher();
        var b = Fixtures.Admin;
        b.Post("BtMenuList").Has(uid);

        // The count message must report 1, which proves the search narrowed the list to the new
        // teacher.
        b.Post("BtSearch", new() { ["TxtSearchUser"] = name }).Has("当前共有资料数：1").Has(uid);
        // Opens the inline editor on the row holding uid, then submits it with a changed name and
        // ID card number.
        b.Click(uid, "编辑").Click(uid, "更新", new() { ["TxtUserName"] = name + "甲", ["TxtIDCard"] = "110101199001010022" });
        b.Has($"编辑老师成功[{uid},{name}甲]").Has("110101199001010022");

        b.Post("BtMenuEdit", new() { ["CheckSelect"] = "on" });
        Assert.Equal(uid, b.Field("TxtUserID_Edit"));
        // The name is set back here so that the later searches by the original name still find the
        // row.
        b.Post("BT_Edit", new() { ["TxtUserName_Edit"] = name, ["TxtPosition_Edit"] = "教研组长" }).Has($"编辑老师成功[{uid}]");

        // Searching again after returning to the list leaves only this teacher's row for the
        // checked-row delete below.
        b.Post("BtMenuList").Post("BtSearch", new() { ["TxtSearchUser"] = name }).Has(uid);
        // `CheckSelect` on the single remaining row deletes exactly one record.
        b.Post("BtMenuDel", new() { ["CheckSelect"] = "on" }).Has("删除[1]笔数据成功");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = name }).Has("当前无资料");
    }

    [Fact]
    public void ATeacherAccountAlreadyTakenIsRefused()
    {
        var (uid, _) = Fixtures.NewTeacher();
        // The account uid already belongs to the teacher just created, so this add must be refused
        // with the duplicate-account message.
        Fixtures.Admin.Post("BT_Add", new()
        {
            ["TxtUserID_Add"] = uid, ["TxtUserName_Add"] = "另一位", ["TxtPassword_ADD"] = "pw123456",
            ["TxtIDCard_Add"] = "110101199001010099", ["DDLState_Add"] = "Y",
        }).Has($"老师账号[{uid}]已存在，不允許添加");
    }

    // A teacher with a head-teacher post or a course, and a student with an application, are kept.
    [Fact]
    public void DeleteIsRefusedWhileInUse()
    {
        // This teacher is made head teacher of a fresh class, which must block deleting them.
        var (_, head) = Fixtures.NewTeacher();
        Fixtures.HeadTeacher(head, Fixtures.NewClass());
        var (tid, teacher) = Fixtures.NewTeacher();
        var term = Fixtures.NewTerm();
        // This second teacher releases a course of their own, which must block deleting them.
        Assert.StartsWith("添加我的选课成功", Fixtures.Release(Fixtures.SignIn(tid, teacher: true), new Course(term, Browser.Unique("课"))));
        // This course is approved and has a slot, so the student below can apply to it. The
        // application must then block deleting that student.
        var (_, id) = Fixtures.TeacherWithApprovedCourse(new Course(term, Browser.Unique("课")) { Slots = new[] { "2:1" } });
        var s = Fixtures.NewStudent();
        Assert.StartsWith("申请课程成功", Fixtures.Apply(Fixtures.SignIn(s.UserID, teacher: false), id));

        var b = Fixtures.Admin.Get("Admin/Teacher.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = head }).Post("BtMenuDel", new() { ["CheckSelect"] = "on" });
        // The message is checked in two pieces because the record ID between them is not known to
        // the test.
        b.Has("删除老师失败[ID:").Has("],其有班主任信息");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = teacher }).Post("BtMenuDel", new() { ["CheckSelect"] = "on" });
        b.Has("删除老师失败[ID:").Has("],其下有选课");
        // Students are searched by number on the student page, using the same checked-row delete.
        b.Get("Admin/Student.aspx").Post("BtSearch", new() { ["TxtSearchUser"] = s.Number }).Post("BtMenuDel", new() { ["CheckSelect"] = "on" });
        b.Has("删除学生失败[ID:").Has("],其下有选课");
    }

    [Fact]
    public void HeadTeacherIsAssignedEditedAndDeleted()
    {
        var (uid, name) = Fixtures.NewTeacher();
        var cls = Fixtures.NewClass();
        // `BtMenuAdd` switches the page to its add form. The later posts fill that form.
        var b = Fixtures.Admin.Get("Admin/BS_Teacher.aspx").Post("BtMenuAdd");
        // A name that matches no teacher is refused by the find button.
        b.Post("BT_FindTea", new() { ["TxtSearch"] = "没有这个人" }).Has("不存在老师姓名[没有这个人]");
        // The teacher is assigned through the fixture first, so the add below is a duplicate.
        Fixtures.HeadTeacher(name, cls);
        // `Option` looks up the drop-down value whose text is the teacher's name.
        b.Post("BT_Add", new() { ["DDLTeaName_Add"] = b.Option("DDLTeaName_Add", name), ["DDLClassName_Add"] = cls.ClassID, ["DDLState_Add"] = "Y" });
        b.Has($"老师[{uid}-{name}]已是当前班级班主任，不允許重复");

        b.Post("BtMenuList").Has(cls.Class).Has(cls.Grade);
        // The inline edit changes the comment and sets the state to N. The new comment is then
        // read back from the row.
        b.Click(name, "编辑").Click(name, "更新", new() { ["TxtComment"] = "高一班主任", ["DDLState"] = "N" }).Has($"编辑班主任成功[{name}]");
        Assert.Contains("高一班主任", b.RowHtml(name));
        // Deleting the row must remove the teacher's name from the page entirely.
        b.Click(name, "删除").Has("刪除一个班主任成功");
        Assert.DoesNotContain(name, b.Html);
    }

    // The class was deleted after the head teacher was assigned: the row is edited into another class.
    [Fact]
    public void HeadTeacherOfADeletedClassIsMovedToAnotherClass()
    {
        var (_, name) = Fixtures.NewTeacher();
        var (gone, other) = (Fixtures.NewClass(), Fixtures.NewClass());
        Fixtures.HeadTeacher(name, gone);
        // The class is deleted after the head teacher was assigned, so the assignment now points
        // at a class that is gone.
        var b = Fixtures.Admin.Get("Admin/BS_Class.aspx").Click(gone.Class, "删除").Has($"刪除一个班级成功[{gone.Class}]");
        // Opening the editor for the orphaned row must show the normal list count message rather
        // than an error.
        Assert.StartsWith("当前共有资料数", b.Get("Admin/BS_Teacher.aspx").Click(name, "编辑").Msg());
        // Posts the grade change with no button, naming `DDLGradeName` as the trigger, so that the
        // class drop-down is refilled for the other class's grade before it is chosen.
        b.Post(null, new() { ["DDLGradeName"] = other.GradeID }, "DDLGradeName");
        b.Click(name, "更新", new() { ["DDLClassName"] = other.ClassID }).Has($"编辑班主任成功[{name}]");
        Assert.Contains(other.Class, b.RowHtml(name));
    }

    [Fact]
    public void StudentIsListedByClassSearchedAddedEditedAndDeleted()
    {
        var cls = Fixtures.NewClass();
        var s = Fixtures.NewStudent(cls);
        var b = Fixtures.Admin.Get("Admin/Student.aspx");
        // The grade is posted first so that the class drop-down contains `cls.ClassID` for the
        // search that follows.
        b.Post(null, new() { ["DDLGrade"] = cls.GradeID }, "DDLGrade");
        // The class is new and holds only this student, so the count must be 1.
        b.Post("BtSearch", new() { ["DDLClass"] = cls.ClassID }).Has("当前共有资料数：1").Has(s.UserID).Has(s.Name).Has(cls.Class);

        b.Post("BtSearch", new() { ["TxtSearchUser"] = s.Number }).Has(s.UserID);
        // `DDLStuSex` "0" is the value the row must then show as 女.
        b.Click(s.UserID, "编辑").Click(s.UserID, "更新", new() { ["TxtStuName"] = s.Name + "乙", ["DDLStuSex"] = "0" });
        b.Has("编辑学生成功[").Has($",{s.Name}乙]");
        Assert.Contains("女", b.RowHtml(s.UserID));

        // The earlier search left only this student listed, so the checked row opens the full edit
        // form for them.
        b.Post("BtMenuEdit", new() { ["CheckSelect"] = "on" });
        Assert.Equal(s.UserID, b.Field("TxtUserID_Edit"));
        // The name is restored so that the list check below still finds it.
        b.Post("BT_Edit", new() { ["TxtStuName_Edit"] = s.Name, ["TxtStuHobby_Edit"] = "篮球", ["DDLState_Edit"] = "Y" });
        b.Has($"编辑学生账号成功[{s.UserID},{s.Name}]");

        b.Post("BtMenuList").Has(s.Name);
        b.Post("BtMenuDel", new() { ["CheckSelect"] = "on" }).Has("删除[1]笔数据成功");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = s.Number }).Has("当前无资料");
    }

    [Fact]
    public void StudentIsBarredFromOneCourseOrFromAllAndTheBarIsEditedAndDeleted()
    {
        // One student is barred from a single course and the other from every course.
        var (one, all, course) = (Fixtures.NewStudent(), Fixtures.NewStudent(), Fixtures.SubName);
        var b = Fixtures.Admin.Get("Admin/BS_UnSignStu.aspx").Post("BtMenuAdd");
        // Finding the student by name fills the add form with that student before the bar is
        // added.
        b.Post("BT_FindStu", new() { ["TxtSearch"] = one.Name });
        b.Post("BT_Add", new() { ["DDLSubName_Add"] = b.Option("DDLSubName_Add", course), ["TxtComment_Add"] = "缺课太多" });
        b.Has($"添加禁选学生成功[{one.UserID}-{one.Name}]");
        // Ticking `ChkSub` posts back and hides the course drop-down, which switches the add to a
        // bar on all courses.
        b.Post(null, new() { ["ChkSub"] = "on" }, "ChkSub");
        Assert.DoesNotContain("DDLSubName_Add", b.Html);
        // The first student already has a single-course bar, so a bar on all courses is refused
        // until that bar is removed.
        b.Post("BT_Add").Has($"学生[{one.UserID}-{one.Name}]已有禁选课程，请先取消禁选课程再设置禁选所有");

        // `ChkSub` is still ticked from the postback above, so this adds a bar on all courses for
        // the second student.
        b.Post("BT_FindStu", new() { ["TxtSearch"] = all.Name }).Post("BT_Add").Has($"添加禁选学生成功[{all.UserID}-{all.Name}]");

        // A bar on all courses is listed with the marker text in place of a course name.
        b.Post("BtMenuList").Post("BtSearch", new() { ["TxtSearchUser"] = all.UserID }).Has("当前共有资料数：1").Has("*禁选所有课程*");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = one.UserID }).Has(course);
        b.Click(one.Name, "编辑").Click(one.Name, "更新", new() { ["TxtComment"] = "已补课，保留一学期" });
        b.Has($"编辑禁选资料成功[{one.UserID}-{one.Name}]").Has("已补课，保留一学期");
        b.Click(one.Name, "删除").Has($"刪除一个禁选资料成功[{one.Name}]");
    }

    [Fact]
    public void TeachersAreImportedFromAnXlsxFile()
    {
        var b = Fixtures.Admin;
        // Unique accounts and names keep the imported rows from clashing with earlier runs.
        var (a, c) = (Browser.Unique("x"), Browser.Unique("x"));
        var (na, nc) = (Browser.Unique("导入"), Browser.Unique("导入"));
        b.Get("Admin/BS_Upload.aspx");
        // The step indicator reads 1/2 before a file is read and 2/2 after.
        b.Has("1/2");
        // `UpType` Rbt2 selects a teacher import. The sheet's first row is the header.
        b.PostFile("btnUp", "FileUploadExcel", Browser.Unique("tea") + ".xlsx", Xlsx(
            new[] { "序号", "账号", "姓名", "密码", "身份证" },
            new[] { "1", a, na, "pw1", "110101198001010001" },
            new[] { "2", c, nc, "pw&2", "110101198001010002" }), new() { ["UpType"] = "Rbt2" });
        // Reading reports 2 rows, so the header row is not counted. Both names must be previewed
        // before saving.
        b.Has("文件读取成功,共有行数 2").Has("2/2").Has(na).Has(nc);
        // Nothing is stored until `btnSave` is posted.
        b.Post("btnSave");
        b.Has("所有资料保存成功");

        b.Get("Admin/Teacher.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = na });
        b.Has(a);
        // Signing in with the imported password must land on the teacher home page.
        Assert.EndsWith("/Teacher/Index.aspx", Fixtures.SignIn(c, teacher: true, "pw&2").Url);
    }

    [Fact]
    public void StudentsAreImportedIntoTheChosenClass()
    {
        var b = Fixtures.Admin;
        var cls = Fixtures.NewClass();
        var (u1, u2) = (Browser.Unique("x"), Browser.Unique("x"));
        var n1 = Browser.Unique("学生");
        b.Get("Admin/BS_Upload.aspx");
        // `UpType` Rbt1 selects a student import. These columns differ from the teacher sheet.
        b.PostFile("btnUp", "FileUploadExcel", Browser.Unique("stu") + ".xlsx", Xlsx(
            new[] { "序号", "账号", "姓名", "学号", "考号", "身份证", "性别" },
            new[] { "1", u1, n1, u1 + "n", u1 + "e", u1 + "c", "男" },
            new[] { "2", u2, "王五", u2 + "n", u2 + "e", u2 + "c", "女" }), new() { ["UpType"] = "Rbt1" });
        b.Has("文件读取成功,共有行数 2");
        // The grade is posted first so that the class choices match the chosen class's grade.
        b.Post(null, new() { ["DDLGradeID_Add"] = cls.GradeID }, "DDLGradeID_Add");
        // Area, group and class chosen at save time decide where every imported student is placed.
        b.Post("btnSave", new() { ["DDLSchAreaID_Add"] = cls.AreaID, ["DDLGroupID_Add"] = cls.GroupID, ["DDLClassID_Add"] = cls.ClassID });
        b.Has("所有资料保存成功");

        b.Get("Admin/Student.aspx");
        b.Post("BtSearch", new() { ["TxtSearchUser"] = u1 + "n" });
        // The stored record must carry the chosen class and the sex taken from the sheet.
        b.Has(n1).Has(cls.Class).Has("男");
    }

    [Fact]
    public void ImportRulesDuplicateAccountInTheSheetOtherFileTypesAndNoTypeChosenRefused()
    {
        var b = Fixtures.Admin;
        var a = Browser.Unique("x");
        b.Get("Admin/BS_Upload.aspx");
        // Both data rows use the same account, which the save step must reject.
        b.PostFile("btnUp", "FileUploadExcel", Browser.Unique("dup") + ".xlsx", Xlsx(
            new[] { "序号", "账号", "姓名", "密码", "身份证" },
            new[] { "1", a, "张三", "pw1", "110101198001010001" },
            new[] { "2", a, "李四", "pw2", "110101198001010002" }), new() { ["UpType"] = "Rbt2" });
        b.Post("btnSave");
        // The refusal names the serial numbers of both rows that share the account.
        b.Has("序号[1]的账号和序号[2]重复");

        b.Get("Admin/BS_Upload.aspx");
        var txt = Browser.Unique("list") + ".txt";
        // A .txt file is refused by its type, whatever its content.
        b.PostFile("btnUp", "FileUploadExcel", txt, Encoding.UTF8.GetBytes(new string('x', 200)), new() { ["UpType"] = "Rbt2" });
        b.Has("不允许上传其他类型的文件：" + txt);

        b.Get("Admin/BS_Upload.aspx");
        // No `UpType` is sent, so the upload is refused before any rows are read.
        b.PostFile("btnUp", "FileUploadExcel", Browser.Unique("none") + ".xlsx", Xlsx(new[] { "序号" }));
        b.Has("请点选上传资料为学生或老师");
    }

    /// <summary>A minimal OpenXML workbook: one sheet, every cell an inline string.</summary>
    static byte[] Xlsx(params string[][] rows)
    {
        // Relationship namespace shared by the package-level and workbook-level relationship
        // parts.
        const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        var sheet = new StringBuilder("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
        // Rows are numbered from 1, so `rows[0]` becomes row 1, the header in these tests.
        for (int r = 0; r < rows.Length; r++)
        {
            sheet.Append($"<row r=\"{r + 1}\">");
            // The column letter is 'A' plus the index, so only 26 columns (A to Z) come out right.
            // Each value is HTML-encoded, so "pw&2" is written as "pw&amp;2".
            for (int c = 0; c < rows[r].Length; c++)
                sheet.Append($"<c r=\"{(char)('A' + c)}{r + 1}\" t=\"inlineStr\"><is><t>{WebUtility.HtmlEncode(rows[r][c])}</t></is></c>");
            sheet.Append("</row>");
        }
        sheet.Append("</sheetData></worksheet>");
        // The minimal package has five parts. The content types are followed by the package
        // relationships pointing at the workbook. Next comes the workbook, listing one sheet as
        // rId1, then the workbook relationships pointing at sheet1.xml, and finally the sheet
        // itself.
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
        // `leaveOpen` is true so that `ms` can still be read after the archive is disposed.
        // Disposal is what writes the zip's central directory. Each entry is written as UTF-8
        // without a byte order mark.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var (path, xml) in parts)
                using (var w = new StreamWriter(zip.CreateEntry(path).Open(), new UTF8Encoding(false)))
                    w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
        // Read only after the using block has closed the archive, so the bytes form a complete
        // zip.
        return ms.ToArray();
    }
}
