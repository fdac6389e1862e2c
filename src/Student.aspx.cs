/*
 * Runs an admin page for listing, searching, adding, editing and deleting student records. Three
 * panels (PanelData, PanelAdd, PanelEdit) hold the list, the add form and the edit form, and each
 * handler that switches panels shows exactly one of them. Page_Load calls ar.AdminRight on every
 * request; on first load it also fills the grade and class filters and shows the active-class
 * count. ShowData builds SQL text from the class filter or the search box and binds the result to
 * GridView1, and the grid events set EditIndex or PageIndex before calling ShowData again. The add
 * and edit handlers check their fields in a fixed order, stop at the first failure, and then
 * either run an insert or update or show the error in LabMsg in the 'Danger' style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;


namespace Galsalor
{
    public partial class Student : System.Web.UI.Page
    {
        /// <summary>
        /// These helper instances are created with each page object, so every request gets its own
        /// set, and all the handlers below share it.
        /// </summary>
        private App_Code.ClassDatabase db = new App_Code.ClassDatabase();
        private App_Code.CheckFunction cf = new App_Code.CheckFunction();
        private App_Code.AccessRight ar = new App_Code.AccessRight();
        private App_Code.AutoTransfer at = new App_Code.AutoTransfer();

        protected void Page_Load(object sender, EventArgs e)
        {
            // This call comes before the IsPostBack test, so it runs on the first load and on
            // every postback.
            ar.AdminRight();

            // Dropdowns and panels are set only on the first load. On postbacks they keep the
            // items and selection restored from view state, which the event handlers then read.
            if (!Page.IsPostBack)
            {
                InitGrade();
                // The grid is not filled here. GridView1 stays empty until Search, the list button
                // or a grid event calls ShowData.
                ShowClassData();
                PanelData.Visible = true;
                PanelAdd.Visible = false;
                PanelEdit.Visible = false;

            }

        }

        /// <summary>
        /// 初始化年级下拉菜单
        /// </summary>
        protected void InitGrade()
        {
            // The grade list must be bound first, because the class filter on the next line reads
            // DDLGrade.SelectedValue.
            db.BindDDLList(DDLGrade, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");

            // If the grade list has no items, SelectedValue is an empty string and the filter
            // becomes GradeID=''.
            db.BindDDLList(DDLClass, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGrade.SelectedValue + "' and State='Y'", "ID");
        }
        //--------------------------------------------------------------------------------------
        protected void DDLGrade_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the class list for the newly chosen grade. The grid is not refreshed until
            // Search is clicked.
            db.BindDDLList(DDLClass, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGrade.SelectedValue + "' and State='Y'", "ID");
        }
        //--------------------------------------------------------------------------------------
        protected void BtSearch_Click(object sender, EventArgs e)
        {
            // Which query ShowData runs depends on whether the search box is blank after
            // cf.InitString.
            ShowData();
        }
        //--------------------------------------------------------------------------------------
        protected void ShowClassData()
        {
            string strSql = "select count(*) from BS_Class where State='Y'";
            // A count(*) query always returns exactly one row, so Rows[0][0] is present even when
            // no class is active.
            string classCount = db.SqlDataTable(strSql).Rows[0][0].ToString();

            LabMsg.Text = "当前有效的班级数 " + classCount;
        }
        //--------------------------------------------------------------------------------------
        protected void ShowData()
        {
            
           
            // Any exception from building the query, reading data or binding the grid is caught
            // below, and its message is shown in LabMsg.
            try
            {
                
                string strSearch = TxtSearchUser.Text;
                // The blank test below is made on the value cf.InitString returns, not on the raw
                // text typed in.
                strSearch = cf.InitString(strSearch);
                System.Text.StringBuilder strSql = new System.Text.StringBuilder();

                // A blank search lists every student of the class chosen in DDLClass, newest ID
                // first. Otherwise up to 100 students from any class whose StuNumber contains the
                // text are listed, with no ORDER BY.
                if (strSearch == "")
                {
                    // Only the first 8 characters of the stored password are shown, followed by
                    // '...'; a 32-character value displays as 11 characters. A null State is shown
                    // as 'N'.
                    strSql.Append(" select s.ID,s.UserID,left(s.Password,8)+'...' as Password,s.StuName,s.StuSex,sa.ID as AID,sa.SchAreaName,");
                    strSql.Append(" gp.ID as GID,gp.GroupName,ge.ID as GEID,ge.GradeName,c.ID as CID,c.ClassName,isnull(s.State,'N') as State, ");
                    strSql.Append(" s.StuExamNumber,s.StuNumber,s.IDCard ");
                    strSql.Append(" from Student s ");
                    strSql.Append(" inner join BS_SchArea sa on s.SchAreaID=sa.ID");
                    // The group is left-joined with its State test inside ON, so a student with no
                    // group or an inactive group still appears with null GID and GroupName. The
                    // area, class and grade are inner joins, so a student whose area, class or
                    // grade is missing or not 'Y' is dropped.
                    strSql.Append(" left join BS_Group gp on s.GroupID=gp.ID and gp.State='Y'");
                    strSql.Append(" inner join BS_Class c on s.ClassID=c.ID");
                    strSql.Append(" inner join BS_Grade ge on c.GradeID=ge.ID");
                    strSql.AppendFormat(" where c.ID='{0}' ", DDLClass.SelectedValue);
                    strSql.Append(" and sa.State='Y' and c.State='Y' and ge.State='Y' order by s.ID desc");

                }
                else
                {
                    strSql.Clear();
                    strSql.Append(" select top 100 s.ID,s.UserID,left(s.Password,8)+'...' as Password,s.StuName,s.StuSex,sa.ID as AID,sa.SchAreaName,");
                    strSql.Append(" gp.ID as GID,gp.GroupName,ge.ID as GEID,ge.GradeName,c.ID as CID,c.ClassName,isnull(s.State,'N') as State, ");
                    strSql.Append(" s.StuExamNumber,s.StuNumber,s.IDCard ");
                    strSql.Append(" from Student s ");
                    strSql.Append(" inner join BS_SchArea sa on s.SchAreaID=sa.ID");
                    strSql.Append(" left join BS_Group gp on s.GroupID=gp.ID and gp.State='Y'");
                    strSql.Append(" inner join BS_Class c on s.ClassID=c.ID");
                    strSql.Append(" inner join BS_Grade ge on c.GradeID=ge.ID");
                    // The text sits inside LIKE '%...%', so a search for "12" matches student
                    // numbers such as "2012" and "1203".
                    strSql.AppendFormat(" where s.StuNumber like '%{0}%' ", strSearch);
                    strSql.Append(" and sa.State='Y' and c.State='Y' and ge.State='Y'");
                }
                DataTable dt = db.SqlDataTable(strSql.ToString());

                if (dt.Rows.Count > 0)
                {
                    // StuSexName exists only when rows were returned. Each row gets the value
                    // at.TranSex returns for its StuSex.
                    dt.Columns.Add("StuSexName", typeof(string));
                    foreach (DataRow row in dt.Rows)
                    {
                        row["StuSexName"] = at.TranSex(row["StuSex"].ToString());
                    }

                    // With no Sort or RowFilter set on the view, ToTable returns a new table
                    // holding the same rows in the same order.
                    dt = dt.DefaultView.ToTable();
                    // The page size is read again on every bind, so the grid always uses the value
                    // ar.GridViewPageSize currently returns.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = dt;
                    GridView1.DataBind();


                    // The count is the total number of rows returned, not the number shown on the
                    // current page.
                    LabMsg.Text = "当前共有资料数：" + dt.Rows.Count + "，若查询学号最多显示100个";
                }
                else
                {
                    // DataSource was not set in this request, so this bind leaves the grid with no
                    // rows.
                    GridView1.DataBind();

                    LabMsg.Text = "当前无资料，请添加";
                }
            }
            catch (Exception ex)
            {
                LabMsg.Text = ex.Message;
                // Every message script here uses the page type and an empty key.
                // ClientScriptManager emits only the first script registered under a given type
                // and key in one request, so a later ChangeMsgClass call under the same key is
                // dropped.
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        //--------------------------------------------------------------------------------------
        /// <summary>
        /// GridView1编辑后更新资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            string ID, UserID, StuName, State, StuSex, ClassID, Password;
            GridViewRow row = GridView1.Rows[e.RowIndex];
            // The record ID comes from DataKeys. UserID is read from the text of cell 2, so it
            // depends on the order of the columns in the markup.
            ID = GridView1.DataKeys[e.RowIndex].Value.ToString();
            UserID = row.Cells[2].Text;
            StuName = ((TextBox)row.FindControl("TxtStuName")).Text.Trim();
            Password = ((TextBox)row.FindControl("TxtPassword")).Text.Trim();
            State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;
            StuSex = ((DropDownList)row.FindControl("DDLStuSex")).SelectedValue;
            ClassID = ((DropDownList)row.FindControl("DDLClassName")).SelectedValue;


            bool ok = true;
            string Str = "";

            // Only StuName goes through cf.InitString; the password is only trimmed.
            StuName = cf.InitString(StuName);
            if (StuName == "")
            {
                ok = false;
                Str = "请输入学生姓名";
            }
            else if (StuName.Length > 20)
            {
                ok = false;
                Str = "学生姓名不得大于20字";
            }


            // Each later check runs only if the earlier ones passed, so Str holds the message of
            // the first failing check.
            if (ok)
            {
                if (State != "Y" && State != "N")
                {
                    ok = false;
                    Str = "状态值设定错误";
                }

            }

            if (ok)
            {
                // A blank password is allowed here and means the stored password is left
                // unchanged.
                if (Password != "")
                {
                    if (Password.Length > 30)
                    {
                        ok = false;
                        Str = "密码不得大于30字";
                    }
                }
            }

            if (ok)
            {
                try
                {
                    string sSql = " update Student set StuName='" + StuName + "',State='" + State + "',ClassID='" + ClassID + "', ";
                    // StuSex is written without quotes, so its value must be text the column
                    // accepts as a number.
                    sSql += " StuSex=" + StuSex + " where ID='" + ID + "' ";
                    // When a password was typed, the statement is rebuilt so it also sets Password
                    // to the value cf.md5(Password, 32) returns.
                    if (Password.Length > 0)
                    {
                        sSql = " update Student set StuName='" + StuName + "',State='" + State + "',ClassID='" + ClassID + "', ";
                        sSql += " Password='" + cf.md5(Password, 32) + "',StuSex=" + StuSex + " where ID='" + ID + "' ";
                    }
                    
                    db.ExcuteCommandSql(sSql);

                    // EditIndex is reset before ShowData so the rebound grid shows the row in read
                    // mode. LabMsg is set after ShowData, which replaces ShowData's row-count
                    // message.
                    GridView1.EditIndex = -1;
                    ShowData();

                    LabMsg.Text = "编辑学生成功[" + UserID + "," + StuName + "]";

                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑学生失败[" + UserID + "," + StuName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Str;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        //--------------------------------------------------------------------------------------
        /// <summary>
        /// GridView1进入编辑模式时读取资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // EditIndex is set before rebinding so the row is rendered with its edit template.
            // RowDataBound then fills that row's class dropdown.
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }
        //--------------------------------------------------------------------------------------
        /// <summary>
        /// GridView1_RowDataBound 渲染班级下拉菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows are handled; header, footer and pager rows are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                string myDDLName = "DDLClassName";
                string myDDLValue = "CID";
                DropDownList myDDL = e.Row.FindControl(myDDLName) as DropDownList;
                // myDDL is null in rows whose template has no DDLClassName control, and those rows
                // are left as they are.
                if (myDDL != null)
                {
                    DataRowView rowData = e.Row.DataItem as DataRowView;
                    string gradeID = rowData["GEID"].ToString();
                    // Only active classes of the row's own grade (GEID) are listed, so editing in
                    // the grid can move a student only between classes of the same grade.
                    db.BindDDLList(myDDL, "N", "BS_Class", "ID", "ClassName", "GradeID='" + gradeID + "' and State='Y'", "ID");
                }

                if (myDDL != null)
                {
                    DataRowView rowData = e.Row.DataItem as DataRowView;
                    string classID = rowData[myDDLValue].ToString();

                    ListItem sListItem = myDDL.Items.FindByValue(classID);
                    if (sListItem != null)
                    {
                        // The current selection is cleared first, because a DropDownList with two
                        // selected items throws when it renders. If CID is not in the list, the
                        // default selection stays.
                        myDDL.SelectedIndex = -1;
                        sListItem.Selected = true;
                    }
                }

            }
        }
        //--------------------------------------------------------------------------------------
        /// <summary>
        /// GridView1取消编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Leaving edit mode needs a rebind so the row is drawn again with its read-only
            // template.
            GridView1.EditIndex = -1;
            ShowData();
        }
        //--------------------------------------------------------------------------------------
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // ShowData runs the whole query again; the grid then shows the page for the new index.
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }
 
        //--------------------------------------------------------------------------------------
        protected void BtMenuAdd_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
            PanelEdit.Visible = false;

            // The add lists are rebuilt each time the add menu is clicked, so any earlier choices
            // are lost.
            InitDdlAdd();
            StyleAdd();
        }
        //--------------------------------------------------------------------------------------
        protected void StyleAdd()
        {
            // BtMenuAdd is not changed here. StyleList makes all of these controls visible again.
            BtMenuEdit.Visible = false;
            BtDel.Visible = false;
            DDLGrade.Visible = false;
            DDLClass.Visible = false;
            TxtSearchUser.Visible = false;
        }
        //--------------------------------------------------------------------------------------
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            PanelEdit.Visible = false;

            // The list is reloaded with the current class filter or search text.
            ShowData();
            StyleList();
        }
        //--------------------------------------------------------------------------------------
        protected void StyleList()
        {
            BtMenuAdd.Visible = true;
            BtMenuEdit.Visible = true;

            BtDel.Visible = true;
            DDLGrade.Visible = true;
            DDLClass.Visible = true;
            TxtSearchUser.Visible = true;
        }
        //--------------------------------------------------------------------------------------
        protected void StyleEdit()
        {
            BtMenuAdd.Visible = true;
            BtMenuEdit.Visible = true;
            // The delete button and the search filters are hidden while the edit panel is shown.
            BtDel.Visible = false;

            DDLGrade.Visible = false;
            DDLClass.Visible = false;
            TxtSearchUser.Visible = false;
        }
        //--------------------------------------------------------------------------------------
        /// <summary>
        /// 绑定添加选项菜单
        /// </summary>
        protected void InitDdlAdd()
        {
            db.BindDDLList(DDLSchAreaID_Add, "N", "BS_SchArea", "ID", "SchAreaName", "State='Y'", "ID");
            db.BindDDLList(DDLGroupID_Add, "N", "BS_Group", "ID", "GroupName", "State='Y'", "ID");
            // Grade must be bound before class, because the class filter reads
            // DDLGradeID_Add.SelectedValue.
            db.BindDDLList(DDLGradeID_Add, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");
            db.BindDDLList(DDLClassID_Add, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGradeID_Add.SelectedValue + "' and State='Y'", "ID");
        }
        //--------------------------------------------------------------------------------------
        /// <summary>
        /// 绑定编辑选项菜单
        /// </summary>
        protected void InitDdlEdit()
        {
            db.BindDDLList(DDLSchAreaID_Edit, "N", "BS_SchArea", "ID", "SchAreaName", "State='Y'", "ID");
            db.BindDDLList(DDLGroupID_Edit, "N", "BS_Group", "ID", "GroupName", "State='Y'", "ID");
            db.BindDDLList(DDLGradeID_Edit, "N", "BS_Grade", "ID", "GradeName", "State='Y'", "ID");
            // The class filter reads DDLGradeID_Edit.SelectedValue after the grade list is rebound
            // on the line above.
            db.BindDDLList(DDLClassID_Edit, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGradeID_Edit.SelectedValue + "' and State='Y'", "ID");
        }
        //--------------------------------------------------------------------------------------
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool ok = true;
            string Str = "";
            // Values are read before any checks. The password and the dropdown values are not
            // passed through cf.InitString below.
            string UserID = TxtUserID_Add.Text;
            string StuNumber = TxtStuNumber_Add.Text;
            string StuExamNumber = TxtStuExamNumber_Add.Text;
            string IDCard = TxtIDCard_Add.Text;
            string StuName = TxtStuName_Add.Text;
            string StuSex = DDLStuSex_Add.SelectedValue;
            string Password = TxtPassword_ADD.Text;
            string StuAge = TxtStuAge_Add.Text;
            string SchAreaID = DDLSchAreaID_Add.SelectedValue;
            string GroupID = DDLGroupID_Add.SelectedValue;
            string ClassID = DDLClassID_Add.SelectedValue;
            string StuExamNo = TxtStuExamNo_Add.Text;
            string StuEmail = TxtStuEmail_Add.Text;
            string StuHobby = TxtStuHobby_Add.Text;
            string StuFinishSchool = TxtStuFinishSchool_Add.Text;
            string StuFinishDate = TxtStuFinishDate_Add.Text;
            string Comment = TxtComment_Add.Text;
            string State = DDLState_Add.SelectedValue;

            UserID = cf.InitString(UserID);
            StuNumber = cf.InitString(StuNumber);
            StuExamNumber = cf.InitString(StuExamNumber);
            IDCard = cf.InitString(IDCard);
            StuName = cf.InitString(StuName);
            StuAge = cf.InitString(StuAge);
            StuExamNo = cf.InitString(StuExamNo);
            StuEmail = cf.InitString(StuEmail);
            StuHobby = cf.InitString(StuHobby);
            StuFinishSchool = cf.InitString(StuFinishSchool);
            StuFinishDate = cf.InitString(StuFinishDate);
            Comment = cf.InitString(Comment);

            // UserID must be non-empty, at most 20 characters, and not already present in Student.
            // The database lookup runs only after the first two checks pass.
            if (UserID == "")
            {
                ok = false;
                Str = "请输入学生账号";
            }
            else if (UserID.Length > 20)
            {
                ok = false;
                Str = "学生账号不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from Student where UserID='" + UserID + "' "))
            {
                ok = false;
                Str = "学生账号[" + UserID + "]已存在，不允許添加";
            }
            if (ok)
            {
                if (StuName == "")
                {
                    ok = false;
                    Str = "请输入姓名";
                }
                else if (StuName.Length > 20)
                {
                    ok = false;
                    Str = "姓名不得大于20字";
                }

            }

            if (ok)
            {
                // StuNumber, StuExamNumber and IDCard each follow the same pattern of required, at
                // most 20 characters, and unique in Student.
                if (StuNumber == "")
                {
                    ok = false;
                    Str = "请输入学号";
                }
                else if (StuNumber.Length > 20)
                {
                    ok = false;
                    Str = "学号不得大于20字";
                }
                else if (db.IsExistInTable("select top 1 id from Student where StuNumber='" + StuNumber + "' "))
                {
                    ok = false;
                    Str = "学号[" + StuNumber + "]已存在，不允許添加";
                }
            }

            if (ok)
            {
                if (StuExamNumber == "")
                {
                    ok = false;
                    Str = "请输入考号";
                }
                else if (StuExamNumber.Length > 20)
                {
                    ok = false;
                    Str = "考号不得大于20字";
                }
                else if (db.IsExistInTable("select top 1 id from Student where StuExamNumber='" + StuExamNumber + "' "))
                {
                    ok = false;
                    Str = "考号[" + StuExamNumber + "]已存在，不允許添加";
                }
            }

            if (ok)
            {
                if (IDCard == "")
                {
                    ok = false;
                    Str = "请输入身份证号";
                }
                else if (IDCard.Length > 20)
                {
                    ok = false;
                    Str = "身份证号不得大于20字";
                }
                else if (db.IsExistInTable("select top 1 id from Student where IDCard='" + IDCard + "' "))
                {
                    ok = false;
                    Str = "身份证号[" + IDCard + "]已存在，不允許添加";
                }
            }

            if (ok)
            {
                if (Password == "")
                {
                    ok = false;
                    Str = "请输入密码";
                }
                else if (Password.Length > 30)
                {
                    ok = false;
                    Str = "密码不得大于30字";
                }
                else
                {
                    // From here on Password holds the value cf.md5 returns, and that value is
                    // inserted. The 30-character limit applies to the typed text.
                    Password = cf.md5(Password, 32);
                }
            }

            if (ok)
            {
                // A blank age becomes "0". Otherwise it must pass cf.IsNumeric and be at most 99;
                // for example, "25" passes and "120" fails. The age is inserted without quotes.
                if (StuAge == "")
                {
                    StuAge = "0";
                }
                else if (!cf.IsNumeric(StuAge))
                {
                    ok = false;
                    Str = "年龄必须为数字";
                }
                else if (Convert.ToInt32(StuAge) > 99)
                {
                    ok = false;
                    Str = "年龄数字非法";
                }
            }

            if (ok)
            {
                if (StuExamNo.Length > 30)
                {
                    ok = false;
                    Str = "会考证号不得大于30字";
                }
            }

            if (ok)
            {
                if (StuEmail != "")
                {
                    if (StuEmail.Length > 100)
                    {
                        ok = false;
                        Str = "邮箱不得大于100字";
                    }
                    else if (StuEmail.IndexOf("@") <= 0 || StuEmail.IndexOf(".") <= 0)
                    {
                        ok = false;
                        Str = "邮箱格式错误";
                    }
                }
            }

            if (ok)
            {
                if (StuHobby.Length > 100)
                {
                    ok = false;
                    Str = "兴趣爱好不得大于100字";
                }
            }

            if (ok)
            {
                if (StuFinishSchool.Length > 50)
                {
                    ok = false;
                    Str = "毕业学校不得大于50字";
                }
            }

            if (ok)
            {
                // The finish date is required when adding and may be at most 10 characters;
                // "2000-01-01" is exactly 10.
                if (StuFinishDate == "")
                {
                    ok = false;
                    Str = "请输入毕业时间";
                }
                else if (StuFinishDate.Length > 10)
                {
                    ok = false;
                    Str = "毕业时间不得大于10字";
                }
            }

            if (ok)
            {
                if (State != "Y" && State != "N")
                {
                    ok = false;
                    Str = "状态值设定错误";
                }

            }

            if (ok)
            {
                if (Comment == "")
                {
                    // An empty comment is stored as a single space.
                    Comment = " ";
                }
                else if (Comment.Length > 200)
                {
                    ok = false;
                    Str = "备注不得大于200字";
                }
            }

            if (ok)
            {
                try
                {
                    string sSql = " insert into Student(ID,UserID,StuName,StuSex,Password,StuAge,SchAreaID,GroupID,";
                    sSql += " ClassID,IDCard,StuExamNo,StuEmail,StuHobby,StuFinishSchool,StuFinishDate,Comment,State,StuNumber,StuExamNumber) ";
                    // The new record's ID is the value at.AutoNewStrID returns. StuSex and StuAge
                    // are written without quotes, and the other values are quoted.
                    sSql = sSql + " values('" + at.AutoNewStrID() + "','" + UserID + "','" + StuName + "'," + StuSex + ",'" + Password + "',";
                    sSql = sSql + " " + StuAge + ",'" + SchAreaID + "','" + GroupID + "','" + ClassID + "','" + IDCard + "',";
                    sSql = sSql + " '" + StuExamNo + "','" + StuEmail + "', '" + StuHobby + "','" + StuFinishSchool + "',";
                    sSql = sSql + " '" + StuFinishDate + "','" + Comment + "', '" + State + "','" + StuNumber + "','" + StuExamNumber + "') ";
                    db.ExcuteCommandSql(sSql);
                    LabMsg.Text = "添加学生账号成功[" + UserID + "," + StuName + "]";

                    // The form is cleared only after a successful insert, so after a failure the
                    // user keeps what they typed.
                    TxtUserID_Add.Text = "";
                    TxtStuNumber_Add.Text = "";
                    TxtStuExamNumber_Add.Text = "";
                    TxtStuName_Add.Text = "";
                    TxtPassword_ADD.Text = "";
                    TxtStuAge_Add.Text = "";
                    TxtIDCard_Add.Text = "";
                    TxtStuExamNo_Add.Text = "";
                    TxtStuEmail_Add.Text = "";
                    TxtStuHobby_Add.Text = "";
                    TxtStuFinishSchool_Add.Text = "";
                    TxtStuFinishDate_Add.Text = "";
                    DDLState_Add.Text = "";
                    TxtComment_Add.Text = "";



                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加学生账号失败[" + UserID + "," + StuName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Str;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        //--------------------------------------------------------------------------------------
        protected void BtMenuEdit_Click(object sender, EventArgs e)
        {
            int n = 0;
            int checkedIndex = 0;
            // Counts the checked rows and remembers the index of the last one. Exactly one checked
            // row is needed to open the edit panel.
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox check = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                if (check.Checked)
                {
                    checkedIndex = i;
                    n++;
                }
            }
            if (n == 0)
            {
                LabMsg.Text = "请勾选需要修改的数据";
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                return;
            }
            if (n == 1)
            {
                GridViewRow row = GridView1.Rows[checkedIndex];
                string ID = GridView1.DataKeys[checkedIndex].Value.ToString();
                // UserID is taken from the text of cell 1 of the grid row, not from the query
                // below.
                string UserID = row.Cells[1].Text;

                // TxtID_Edit carries the record ID to BT_Edit_Click on the next postback.
                TxtID_Edit.Text = ID;

                PanelData.Visible = false;
                PanelAdd.Visible = false;
                PanelEdit.Visible = true;



                System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                strSql.Append(" select UserID,StuName,StuSex,StuAge,SchAreaID,GroupID, ");
                // The grade is found through the student's class with a subquery, so it is null if
                // the class row is missing.
                strSql.Append(" (select GradeID from BS_Class where ID=Student.ClassID) as GradeID, ");
                strSql.Append(" ClassID,IDCard,StuExamNo,StuEmail,StuHobby,StuFinishSchool,StuFinishDate,Comment,State, ");
                strSql.Append(" StuNumber,StuExamNumber from Student ");
                strSql.AppendFormat(" where ID='{0}' ", ID);
                // The columns are read by position below, so the order of this select list must
                // match the indexes 1 to 17. Rows[0] requires the ID to exist.
                DataTable dt = db.SqlDataTable(strSql.ToString());
                TxtUserID_Edit.Text = UserID;
                TxtStuName_Edit.Text = dt.Rows[0][1].ToString();
                DDLStuSex_Edit.Text = dt.Rows[0][2].ToString();
                TxtStuAge_Edit.Text = dt.Rows[0][3].ToString();
                DDLSchAreaID_Edit.Text = dt.Rows[0][4].ToString();
                DDLGroupID_Edit.Text = dt.Rows[0][5].ToString();
                // The grade is set before InitDdlEdit, whose class filter reads
                // DDLGradeID_Edit.SelectedValue. The class is set after it, so it is chosen from
                // the rebuilt class items.
                DDLGradeID_Edit.Text = dt.Rows[0][6].ToString();
                InitDdlEdit();
                DDLClassID_Edit.Text = dt.Rows[0][7].ToString();
                TxtIDCard_Edit.Text = dt.Rows[0][8].ToString();
                TxtStuExamNo_Edit.Text = dt.Rows[0][9].ToString();
                TxtStuEmail_Edit.Text = dt.Rows[0][10].ToString();
                TxtStuHobby_Edit.Text = dt.Rows[0][11].ToString();
                TxtStuFinishSchool_Edit.Text = dt.Rows[0][12].ToString();
                string StuFinishDate = dt.Rows[0][13].ToString();
                // A value cf.IsDate accepts is shown as a short date in the current culture;
                // anything else is shown as "2000-01-01".
                TxtStuFinishDate_Edit.Text = cf.IsDate(StuFinishDate) ? Convert.ToDateTime(StuFinishDate).ToShortDateString() : "2000-01-01";
                TxtComment_Edit.Text = dt.Rows[0][14].ToString();
                // An empty or null State is shown as "N".
                DDLState_Edit.SelectedValue = !cf.IsNullOrEmpty(dt.Rows[0][15].ToString()) ? dt.Rows[0][15].ToString() : "N";
                TxtStuNumber_Edit.Text = dt.Rows[0][16].ToString();
                TxtStuExamNumber_Edit.Text = dt.Rows[0][17].ToString();
                StyleEdit();
            }
            else
            {
                LabMsg.Text = "修改时只允许选择一笔资料";
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        //--------------------------------------------------------------------------------------
        protected void BT_Edit_Click(object sender, EventArgs e)
        {
            // The ID comes from the TextBox filled by BtMenuEdit_Click.
            string ID = TxtID_Edit.Text;
            bool ok = true;
            string Str = "";
            string UserID = TxtUserID_Edit.Text;
            string StuName = TxtStuName_Edit.Text;
            string StuSex = DDLStuSex_Edit.SelectedValue;
            string Password = TxtPassword_Edit.Text;
            string StuAge = TxtStuAge_Edit.Text;
            string SchAreaID = DDLSchAreaID_Edit.SelectedValue;
            string GroupID = DDLGroupID_Edit.SelectedValue;
            string ClassID = DDLClassID_Edit.SelectedValue;
            string IDCard = TxtIDCard_Edit.Text;
            string StuExamNo = TxtStuExamNo_Edit.Text;
            string StuEmail = TxtStuEmail_Edit.Text;
            string StuHobby = TxtStuHobby_Edit.Text;
            string StuFinishSchool = TxtStuFinishSchool_Edit.Text;
            string StuFinishDate = TxtStuFinishDate_Edit.Text;
            string Comment = TxtComment_Edit.Text;
            string State = DDLState_Edit.SelectedValue;


            // UserID is not checked, and the update statements below do not set UserID, StuNumber
            // or StuExamNumber.
            IDCard = cf.InitString(IDCard);
            StuName = cf.InitString(StuName);
            StuAge = cf.InitString(StuAge);
            StuExamNo = cf.InitString(StuExamNo);
            StuEmail = cf.InitString(StuEmail);
            StuHobby = cf.InitString(StuHobby);
            StuFinishSchool = cf.InitString(StuFinishSchool);
            StuFinishDate = cf.InitString(StuFinishDate);
            Comment = cf.InitString(Comment);

            if (ok)
            {
                if (StuName == "")
                {
                    ok = false;
                    Str = "请输入姓名";
                }
                else if (StuName.Length > 20)
                {
                    ok = false;
                    Str = "姓名不得大于20字";
                }

            }

            if (ok)
            {
                if (Password != "")
                {
                    if (Password.Length > 30)
                    {
                        ok = false;
                        Str = "密码不得大于30字";
                    }
                }
            }

            if (ok)
            {
                if (StuAge == "")
                {
                    StuAge = "0";
                }
                else if (!cf.IsNumeric(StuAge))
                {
                    ok = false;
                    Str = "年龄必须为数字";
                }
                else if (Convert.ToInt32(StuAge) > 99)
                {
                    ok = false;
                    Str = "年龄数字非法";
                }
            }

            if (ok)
            {
                // IDCard may be empty here; only its length is checked, with a limit of 30.
                if (IDCard.Length > 30)
                {
                    ok = false;
                    Str = "身份证号不得大于30字";
                }
            }

            if (ok)
            {
                if (StuExamNo.Length > 30)
                {
                    ok = false;
                    Str = "会考证号不得大于30字";
                }
            }

            if (ok)
            {
                if (StuEmail != "")
                {
                    if (StuEmail.Length > 100)
                    {
                        ok = false;
                        Str = "邮箱不得大于100字";
                    }
                    else if (StuEmail.IndexOf("@") <= 0 || StuEmail.IndexOf(".") <= 0)
                    {
                        ok = false;
                        Str = "邮箱格式错误";
                    }
                }
            }

            if (ok)
            {
                if (StuHobby.Length > 100)
                {
                    ok = false;
                    Str = "兴趣爱好不得大于100字";
                }
            }

            if (ok)
            {
                if (StuFinishSchool.Length > 50)
                {
                    ok = false;
                    Str = "毕业学校不得大于50字";
                }
            }

            if (ok)
            {
                // The finish date is optional when editing; only its length is checked.
                if (StuFinishDate.Length > 10)
                {
                    ok = false;
                    Str = "毕业时间不得大于10字";
                }
            }

            if (ok)
            {
                if (State != "Y" && State != "N")
                {
                    ok = false;
                    Str = "状态值设定错误";
                }

            }

            if (ok)
            {
                if (Comment == "")
                {
                    Comment = " ";
                }
                else if (Comment.Length > 200)
                {
                    ok = false;
                    Str = "备注不得大于200字";
                }
            }

            if (ok)
            {
                try
                {


                    System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                    // With a blank password the Password column is left out of the update;
                    // otherwise it is set to the value cf.md5(Password, 32) returns.
                    if (Password == "")
                    {
                        strSql.Clear();
                        strSql.Append(" update Student set ");
                        strSql.AppendFormat(" StuName='{0}',StuSex={1},", StuName, StuSex);
                        strSql.AppendFormat(" StuAge={0},", StuAge);
                        strSql.AppendFormat(" SchAreaID='{0}',GroupID='{1}',", SchAreaID, GroupID);
                        strSql.AppendFormat(" ClassID='{0}',IDCard='{1}',", ClassID, IDCard);
                        strSql.AppendFormat(" StuExamNo='{0}',StuEmail='{1}',", StuExamNo, StuEmail);
                        strSql.AppendFormat(" StuHobby='{0}',StuFinishSchool='{1}',", StuHobby, StuFinishSchool);
                        strSql.AppendFormat(" StuFinishDate='{0}',Comment='{1}',State='{2}'", StuFinishDate, Comment, State);
                        // The record ID is passed as the @ID SqlParameter in the second argument,
                        // while the other values are written into the statement text.
                        strSql.Append(" where ID=@ID");
                    }
                    else
                    {
                        strSql.Clear();
                        strSql.Append(" update Student set ");
                        strSql.AppendFormat(" StuName='{0}',StuSex={1},", StuName, StuSex);
                        strSql.AppendFormat(" Password='{0}',StuAge={1},", cf.md5(Password, 32), StuAge);
                        strSql.AppendFormat(" SchAreaID='{0}',GroupID='{1}',", SchAreaID, GroupID);
                        strSql.AppendFormat(" ClassID='{0}',IDCard='{1}',", ClassID, IDCard);
                        strSql.AppendFormat(" StuExamNo='{0}',StuEmail='{1}',", StuExamNo, StuEmail);
                        strSql.AppendFormat(" StuHobby='{0}',StuFinishSchool='{1}',", StuHobby, StuFinishSchool);
                        strSql.AppendFormat(" StuFinishDate='{0}',Comment='{1}',State='{2}'", StuFinishDate, Comment, State);
                        strSql.Append(" where ID=@ID");
                    }

                    db.ExcuteCommandSql(strSql.ToString(), new SqlParameter("@ID", ID));
                    LabMsg.Text = "编辑学生账号成功[" + UserID + "," + StuName + "]";

                    // On success the fields are cleared but the edit panel stays open, and the
                    // grid is not rebound here.
                    TxtUserID_Edit.Text = "";
                    TxtStuName_Edit.Text = "";
                    TxtPassword_Edit.Text = "";
                    TxtStuAge_Edit.Text = "";
                    TxtIDCard_Edit.Text = "";
                    TxtStuExamNo_Edit.Text = "";
                    TxtStuEmail_Edit.Text = "";
                    TxtStuHobby_Edit.Text = "";
                    TxtStuFinishSchool_Edit.Text = "";
                    TxtStuFinishDate_Edit.Text = "";
                    DDLState_Edit.Text = "";
                    TxtComment_Edit.Text = "";



                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑学生账号失败[" + UserID + "," + StuName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Str;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }
        //--------------------------------------------------------------------------------------
        protected void BtMenuDel_Click(object sender, EventArgs e)
        {
            bool ok = true;
            string Str = "";
            int n = 0;


            string sSql = "";
            List<string> templist = new List<string>();
            // All checked rows are checked before any delete. The first checked student with a
            // StuMapSub row whose State is not 'D' stops the loop, and nothing is deleted.
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox check = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                string ID = GridView1.DataKeys[i].Value.ToString();

                if (check.Checked)
                {
                    sSql = "select top 1 ID from StuMapSub where StudentID='" + ID + "' and State<>'D' ";
                    if (db.IsExistInTable(sSql))
                    {
                        ok = false;
                        Str = "删除学生失败[ID:" + ID + "],其下有选课";
                        break;
                    }

                    n++;
                    templist.Add(ID);
                }
            }
            if (ok)
            {
                if (n == 0)
                {
                    ok = false;
                    Str = "请勾选需要删除的数据";
                }
                else
                {
                    try
                    {
                        //选择删除的方式
                        foreach (string tempID in templist)
                        {
                            // Empty IDs are skipped but are still counted in n.
                            if (tempID != "")
                            {
                                sSql = "Delete from Student where ID='" + tempID + "'";
                                // Each delete is a separate statement. If one throws, the
                                // remaining IDs are not attempted, and the message reports n, the
                                // number of rows that were checked.
                                db.ExcuteCommandSql(sSql);
                            }
                        }

                        ShowData();

                        // This message is written to LabMsg below and replaces the one ShowData
                        // just set.
                        Str = "删除[" + n + "]笔数据成功";
                    }
                    catch (Exception ex)
                    {
                        ok = false;
                        Str = "删除数据失败[" + n + "]" + ex.Message;
                    }
                }
            }
            if (ok)
            {
                LabMsg.Text = Str;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Info')", true);
            }
            else
            {
                LabMsg.Text = Str;
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }

            // This script uses its own key "close", so it is emitted along with the message
            // script. It runs $(this).dialog('close') through jQuery in the browser.
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "close", "$(this).dialog('close')", true);
        }
        //--------------------------------------------------------------------------------------
        protected void DDLGradeID_Add_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the add form's class list for the chosen grade.
            db.BindDDLList(DDLClassID_Add, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGradeID_Add.SelectedValue + "' and State='Y'", "ID");
        }
        //--------------------------------------------------------------------------------------
        protected void DDLGradeID_Edit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the edit form's class list for the chosen grade, which drops the class that
            // was selected before.
            db.BindDDLList(DDLClassID_Edit, "N", "BS_Class", "ID", "ClassName", "GradeID='" + DDLGradeID_Edit.SelectedValue + "' and State='Y'", "ID");
        }

    }
}
