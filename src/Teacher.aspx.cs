/*
 * Administrative page for teacher records: it lists Teacher rows in a paged GridView that can be
 * filtered by name, and it lets the user add, edit or delete rows. Three panels share the page:
 * PanelData for the list, PanelAdd and PanelEdit for the forms. Click handlers switch which panel
 * is visible, and StyleAdd, StyleList and StyleEdit show or hide the toolbar controls to match.
 * Input passes through cf.InitString before it is checked and placed into SQL text, which runs
 * through ClassDatabase. Each handler reports its outcome in LabMsg along with a startup script
 * that calls ChangeMsgClass. ShowData is the only method that reloads the grid, so handlers that
 * change EditIndex, PageIndex or rows call it afterwards.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;

using Galsalor.App_Code;

namespace Galsalor
{
    public class Teacher : System.Web.UI.Page
    {
        /// <summary>
        /// Shared status line: ShowData writes a row count here, and later handlers overwrite it
        /// with their own success or error text.
        /// </summary>
        protected Label LabMsg;//消息
        protected Button BtMenuList;
        protected Button BtMenuAdd;
        protected Button BtMenuEdit;
        protected Button BtMenuDel;
        /// <summary>
        /// Shown or hidden by the Style methods together with BtMenuEdit and the search box.
        /// </summary>
        protected Button BtDel;//ITEM删除，所用按鈕
        /// <summary>
        /// ShowData reads this on every call, so paging, editing and refreshing all keep the
        /// current name filter.
        /// </summary>
        protected TextBox TxtSearchUser;//查询条件
        protected Button BtSearch;

        protected Panel PanelEdit;
        /// <summary>
        /// Carries the selected teacher's ID from BtMenuEdit_Click to BT_Edit_Click across the
        /// postback, because the grid selection is not used again when the form is saved.
        /// </summary>
        protected TextBox TxtID_Edit;
        protected TextBox TxtUserID_Edit;
        protected TextBox TxtUserName_Edit;
        protected TextBox TxtPassword_Edit;
        protected TextBox TxtIDCard_Edit;
        protected TextBox TxtGraduateSchool_Edit;
        protected TextBox TxtEducation_Edit;
        protected TextBox TxtPosition_Edit;
        protected DropDownList DDLState_Edit;
        protected TextBox TxtIntro_Edit;
        protected TextBox TxtComment_Edit;
        protected Button BT_Edit;

        /// <summary>
        /// Add form; its inputs are cleared only after a successful insert in BT_Add_Click.
        /// </summary>
        protected Panel PanelAdd;
        protected TextBox TxtUserID_Add;
        protected TextBox TxtUserName_Add;
        protected TextBox TxtPassword_ADD;
        protected TextBox TxtIDCard_Add;
        protected TextBox TxtGraduteSchool_Add;
        protected TextBox TxtEducation_Add;
        protected TextBox TxtPosition_Add;
        protected DropDownList DDLState_Add;
        protected TextBox TxtIntro_Add;
        protected TextBox TxtComment_Add;
        protected Button BT_Add;

        /// <summary>
        /// List view; Page_Load shows it on the first request, and BtMenuList_Click shows it again.
        /// </summary>
        protected Panel PanelData; //显示列表面板
        protected GridView GridView1;

        /// <summary>
        /// Helpers are created along with each page instance, so no state in them carries over
        /// between requests.
        /// </summary>
        private ClassDatabase db = new ClassDatabase();
        private CheckFunction cf = new CheckFunction();
        private AccessRight ar = new AccessRight();
        private AutoTransfer at = new AutoTransfer();

        //页面载入
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before any panel or data work.
            ar.AdminRight();//权限检测

            // The default view is set only on the first request; on postbacks, panel visibility
            // comes from view state and from whichever handler fires.
            if (!Page.IsPostBack)
            {
                ShowData();//绑定数据
                PanelData.Visible = true;
                PanelAdd.Visible = false;
                PanelEdit.Visible = false;
            }
        }

        //绑定数据
        protected void ShowData()
        {
            try
            {
                // The search text is read from the control rather than passed in, so every caller
                // gets the same filter the user last typed.
                string SearchMenu = TxtSearchUser.Text;
                SearchMenu = cf.InitString(SearchMenu);//初始化
                StringBuilder SBR = new StringBuilder();

                //若查询条件为空，则列出全部，否则按姓名查
                if (SearchMenu == "")
                {
                    // The Password column shows only the first 8 stored characters followed by
                    // '...'. IsT is 'Y' when the teacher has at least one BS_Teacher row with
                    // State 'Y', and NULL otherwise.
                    SBR.Append(" select T.ID,UserID,T.TeaName,left(T.Password,8)+'...' as Password,T.State,T.IDCard,");
                    SBR.Append(" (select top 1 State from BS_Teacher where TeacherID=T.ID and State='Y') as IsT from Teacher T ");
                    // Only the unfiltered list is ordered (newest ID first); the filtered query
                    // below has no ORDER BY.
                    SBR.Append(" order by T.ID desc");
                }
                else
                {
                    SBR.Append(" select T.ID,UserID,T.TeaName,left(T.Password,8)+'...' as Password,T.State,T.IDCard,");
                    SBR.Append(" (select top 1 State from BS_Teacher where TeacherID=T.ID and State='Y') as IsT from Teacher T ");
                    // The filter is a substring match on the name; for example, a search of "Li"
                    // yields where T.TeaName like '%Li%'.
                    SBR.AppendFormat(" where T.TeaName like '%{0}%' ", SearchMenu);
                }
                DataTable mytable = db.SqlDataTable(SBR.ToString());

                //若数据非空时处理
                if (mytable.Rows.Count > 0)
                {
                    // The page size is set before binding so the pager splits the rows using the
                    // value from AccessRight.
                    GridView1.PageSize = ar.GridViewPageSize();
                    GridView1.DataSource = mytable;
                    GridView1.DataBind();
                    LabMsg.Text = "当前共有资料数：" + mytable.Rows.Count;
                }
                else//若数据为空
                {
                    // With no rows, the grid is rebound without a new source, and the message is
                    // styled as a warning.
                    GridView1.DataBind();
                    LabMsg.Text = "当前无资料";
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            catch (Exception ex)
            {
                // Any query or binding error is shown as text in place of the count, instead of
                // being raised to the page.
                LabMsg.Text = ex.Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //查詢方式
        protected void BtSearch_Click(object sender, EventArgs e)
        {
            ShowData();
        }

        
        //修改-直接更新資料
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            // The record key comes from the grid's DataKeys and not from a visible cell. UserID is
            // read from the second cell and is used only in the result message.
            string ID = GridView1.DataKeys[e.RowIndex].Value.ToString();//索引值
            string UserID = row.Cells[1].Text;
            string TeaName = ((TextBox)row.FindControl("TxtUserName")).Text.Trim();
            string IDCard = ((TextBox)row.FindControl("TxtIDCard")).Text.Trim();
            string Password = ((TextBox)row.FindControl("TxtPassword")).Text;
            string State = ((DropDownList)row.FindControl("DDLState")).SelectedValue;

            bool Success = true;
            string Message = "";

            TeaName = cf.InitString(TeaName);
            IDCard = cf.InitString(IDCard);

            // Checks run in a fixed order, and every later block is guarded by Success, so only
            // the first failing rule's message is shown.
            if (TeaName == "")
            {
                Success = false;
                Message = "请输入老师姓名";
            }
            else if (TeaName.Length > 20)
            {
                Success = false;
                Message = "老师姓名不得大于20字";
            }
            else if (db.IsExistInTable("select top 1 id from Teacher where ID<>'" + ID + "' and TeaName='" + TeaName + "' "))
            {
                Success = false;
                Message = "老师姓名[" + TeaName + "]重复，编辑失败";
            }

            if (Success)
            {
                if (IDCard == "")
                {
                    Success = false;
                    Message = "请输入身份证号";
                }
                else if (IDCard.Length > 20)
                {
                    Success = false;
                    Message = "身份证号不得大于20字";
                }
            }

            // State must be exactly "Y" or "N"; any other value from the dropdown is rejected.
            if (Success && State != "Y" && State != "N")
            {
                Success = false;
                Message = "状态值设定错误";
            }

            if (Success)
            {
                // An empty password box means "keep the current password", so the update below
                // leaves that column out.
                if (Password == "")
                { }//若空，不作修改
                else if (Password.Length > 30)
                {
                    Success = false;
                    Message = "密码不得大于30字";
                }
            }

            if (Success)
            {
                //资料处理
                try
                {
                    // Two forms of the update exist: this one leaves Password untouched, and the
                    // one below also writes cf.md5(Password, 32) when a new password was typed.
                    string MyCommand = " update Teacher set TeaName='" + TeaName + "',State='" + State + "',IDCard='" + IDCard + "' ";
                    MyCommand += " where ID='" + ID + "' ";

                    if (Password.Length > 0)
                    {
                        MyCommand = " update Teacher set TeaName='" + TeaName + "',State='" + State + "',Password='" + cf.md5(Password, 32) + "',IDCard='" + IDCard + "' ";
                        MyCommand += " where ID='" + ID + "' ";
                    }

                    db.ExcuteCommandSql(MyCommand);
                    // Edit mode is cleared before rebinding so the row is shown read-only again.
                    GridView1.EditIndex = -1;
                    ShowData();
                    // Set after ShowData so it replaces the row-count text that ShowData writes.
                    LabMsg.Text = "编辑老师成功[" + UserID + "," + TeaName + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑老师失败[" + UserID + "," + TeaName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //修改-触发操作
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The grid must be rebound after EditIndex changes for the chosen row to render in
            // edit mode.
            GridView1.EditIndex = e.NewEditIndex;
            ShowData();
        }

        //修改-改变表格内容
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }

        //修改-取消修改
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Leaving edit mode needs the same rebind, this time with EditIndex -1.
            GridView1.EditIndex = -1;
            ShowData();
        }

        //修改-页码切换
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The grid's data source is not kept between postbacks, so the new page index only
            // shows once ShowData queries and binds again.
            GridView1.PageIndex = e.NewPageIndex;
            ShowData();
        }



        //隐藏/显示查询条件
        protected void StyleAdd()
        {
            // Add mode hides the edit and delete buttons and the search box; BtMenuAdd keeps its
            // current visibility.
            BtMenuEdit.Visible = false;
            BtDel.Visible = false;
            TxtSearchUser.Visible = false;
        }

        protected void StyleList()
        {
            // Restores all four toolbar controls that the other two Style methods can hide.
            BtMenuAdd.Visible = true;
            BtMenuEdit.Visible = true;
            BtDel.Visible = true;
            TxtSearchUser.Visible = true;
        }

        protected void StyleEdit()
        {
            // Edit mode keeps the add and edit buttons but hides delete and search.
            BtMenuAdd.Visible = true;
            BtMenuEdit.Visible = true;
            BtDel.Visible = false;
            TxtSearchUser.Visible = false;
        }



        //添加入口 BT_Add
        protected void BtMenuAdd_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = true;
            PanelData.Visible = false;
            PanelEdit.Visible = false;
            // No data is loaded here; the add form starts with whatever its inputs already hold.
            StyleAdd();
        }

        //显示列表入口
        protected void BtMenuList_Click(object sender, EventArgs e)
        {
            PanelAdd.Visible = false;
            PanelData.Visible = true;
            PanelEdit.Visible = false;
            // Requerying here makes rows added or edited in the forms appear in the list.
            ShowData();
            StyleList();
        }

        //添加
        protected void BT_Add_Click(object sender, EventArgs e)
        {
            bool Success = true;
            string Message = "";

            string UserID = TxtUserID_Add.Text.Trim();
            // State is taken from the dropdown's Text, and the State rule below only accepts "Y"
            // or "N".
            string State = DDLState_Add.Text;
            string Comment = TxtComment_Add.Text.Trim();
            string TeaName = TxtUserName_Add.Text.Trim();
            string Password = TxtPassword_ADD.Text;
            string IDCard = TxtIDCard_Add.Text.Trim();
            string GraduateSchool = TxtGraduteSchool_Add.Text.Trim();
            string Education = TxtEducation_Add.Text.Trim();
            string Position = TxtPosition_Add.Text.Trim();
            string Intro = TxtIntro_Add.Text.Trim();

            // Every free-text field except Password passes through InitString before the length
            // checks, so the limits apply to the processed text that reaches the SQL.
            UserID = cf.InitString(UserID);
            TeaName = cf.InitString(TeaName);
            IDCard = cf.InitString(IDCard);
            GraduateSchool = cf.InitString(GraduateSchool);
            Education = cf.InitString(Education);
            Position = cf.InitString(Position);
            Intro = cf.InitString(Intro);
            Comment = cf.InitString(Comment);

            //检测格式
            if (Success)
            {
                // The account ID is required, at most 20 characters, and must not already exist in
                // Teacher; this is the only uniqueness rule on insert.
                if (UserID == "")
                {
                    Success = false;
                    Message = "请输入老师账号";
                }
                else if (UserID.Length > 20)
                {
                    Success = false;
                    Message = "老师账号不得大于20字";
                }
                else if (db.IsExistInTable("select top 1 id from Teacher where UserID='" + UserID + "' "))
                {
                    Success = false;
                    Message = "老师账号[" + UserID + "]已存在，不允許添加";
                }
            }

            if (Success)
            {
                if (TeaName == "")
                {
                    Success = false;
                    Message = "请输入姓名";
                }
                else if (TeaName.Length > 20)
                {
                    Success = false;
                    Message = "姓名不得大于20字";
                }
            }

            if (Success)
            {
                // The length limit applies to the raw password. Only after it passes is the value
                // replaced by cf.md5(Password, 32), so the insert stores that output and never the
                // typed text. For example, a 12-character password passes and is stored as its
                // hash.
                if (Password == "")
                {
                    Success = false;
                    Message = "请输入密码";
                }
                else if (Password.Length > 30)
                {
                    Success = false;
                    Message = "密码不得大于30字";
                }
                else
                {
                    Password = cf.md5(Password, 32);
                }
            }

            if (Success)
            {
                if (IDCard == "")
                {
                    Success = false;
                    Message = "请输入身份证号";
                }
                else if (IDCard.Length > 20)
                {
                    Success = false;
                    Message = "身份证号不得大于20字";
                }
            }

            // GraduateSchool, Education and Position are optional, but each may be at most 30
            // characters; Intro may be at most 300.
            if (Success && GraduateSchool.Length > 30)
            {
                Success = false;
                Message = "毕业学校不得大于30字";
            }

            if (Success && Education.Length > 30)
            {
                Success = false;
                Message = "学历不得大于30字";
            }

            if (Success && Position.Length > 30)
            {
                Success = false;
                Message = "职位不得大于30字";
            }

            if (Success && State != "Y" && State != "N")
            {
                Success = false;
                Message = "状态值设定错误";
            }

            if (Success && Intro.Length > 300)
            {
                Success = false;
                Message = "简介不得大于300字";
            }

            if (Success)
            {
                // An empty comment is stored as a single space rather than an empty string.
                if (Comment == "")
                { Comment = " "; }
                else if (Comment.Length > 200)
                {
                    Success = false;
                    Message = "备注不得大于200字";
                }
            }


            if (Success)
            {
                //资料处理
                try
                {
                    StringBuilder SBR = new StringBuilder();

                    SBR.Append(" insert into Teacher(ID,UserID,TeaName,Password,IDCard,GraduateSchool,Education,Position,Intro,Comment,State) ");
                    // The new row's ID comes from AutoTransfer.AutoNewStrID, and values are listed
                    // in the same order as the column list above.
                    SBR.AppendFormat(" values('{0}','{1}','{2}',", at.AutoNewStrID(), UserID, TeaName);
                    SBR.AppendFormat(" '{0}','{1}',", Password, IDCard);
                    SBR.AppendFormat(" '{0}','{1}',", GraduateSchool, Education);
                    SBR.AppendFormat(" '{0}','{1}',", Position, Intro);
                    SBR.AppendFormat(" '{0}','{1}')", Comment, State);

                    db.ExcuteCommandSql(SBR.ToString());
                    LabMsg.Text = "添加老师账号成功[" + UserID + "," + TeaName + "]";

                    // Inputs are cleared only on success; after a failure the typed values stay so
                    // the user can correct them.
                    TxtUserID_Add.Text = "";
                    DDLState_Add.Text = "";
                    TxtComment_Add.Text = "";
                    TxtUserName_Add.Text = "";
                    TxtPassword_ADD.Text = "";
                    TxtIDCard_Add.Text = "";
                    TxtGraduteSchool_Add.Text = "";
                    TxtEducation_Add.Text = "";
                    TxtPosition_Add.Text = "";
                    TxtIntro_Add.Text = "";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "添加老师账号失败[" + UserID + "," + TeaName + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //修改选择
        protected void BtMenuEdit_Click(object sender, EventArgs e)
        {
            // count is the number of checked rows on the current grid page; indexi holds the row
            // index of the last checked one.
            int count = 0;//计数
            int indexi = 0;//额外加载资料

            // GridView1.Rows holds only the rows of the page on screen, so checkboxes on other
            // pages are not seen.
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox ck1 = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                if (ck1.Checked == true)
                {
                    indexi = i;
                    count++;
                }
            }
            //判讀,若数量为0
            if (count == 0)
            {
                LabMsg.Text = "请勾选需要修改的数据";
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
            //判讀,若数量为1
            else if (count == 1)
            {
                // Only the one-row case reaches here; its key is kept in TxtID_Edit so
                // BT_Edit_Click knows which record to update.
                string myID = GridView1.DataKeys[indexi].Value.ToString();//索引值

                TxtID_Edit.Text = myID;
                PanelData.Visible = false;
                PanelAdd.Visible = false;
                PanelEdit.Visible = true;

                // The column order in this SELECT fixes the indexes used below: 0 is UserID, 1 is
                // TeaName, 2 is Password, 3 is IDCard, and so on up to 9 for State.
                DataTable mydt = db.SqlDataTable("select UserID,TeaName,Password,IDCard,GraduateSchool,Education,Position,Intro,Comment,State from Teacher where ID='" + myID + "' ");
                TxtUserID_Edit.Text = mydt.Rows[0][0].ToString();
                TxtUserName_Edit.Text = mydt.Rows[0][1].ToString();
                // The stored password (index 2) is never shown; the box starts empty so that
                // saving without typing keeps the current password.
                TxtPassword_Edit.Text = "";
                TxtIDCard_Edit.Text = mydt.Rows[0][3].ToString();
                TxtGraduateSchool_Edit.Text = mydt.Rows[0][4].ToString();
                TxtEducation_Edit.Text = mydt.Rows[0][5].ToString();
                TxtPosition_Edit.Text = mydt.Rows[0][6].ToString();
                TxtIntro_Edit.Text = mydt.Rows[0][7].ToString();
                TxtComment_Edit.Text = mydt.Rows[0][8].ToString();
                // The stored State must match one of the dropdown's item values.
                DDLState_Edit.SelectedValue = mydt.Rows[0][9].ToString();
                StyleEdit();
            }
            else
            {
                LabMsg.Text = "修改时只允许选择一笔资料";
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        /// <summary>
        /// Saves the edit form. The rules match BT_Add_Click except that UserID is neither checked
        /// nor updated and the password may be left empty; UserID appears only in the result
        /// message.
        /// </summary>
        protected void BT_Edit_Click(object sender, EventArgs e)
        {
            bool Success = true;
            string Message = "";

            // The ID comes from the text box that BtMenuEdit_Click filled, not from the grid.
            string ID = TxtID_Edit.Text;
            string UserID = TxtUserID_Edit.Text.Trim();
            string State = DDLState_Edit.SelectedValue;
            string Comment = TxtComment_Edit.Text.Trim();
            string TeaName = TxtUserName_Edit.Text.Trim();
            string Password = TxtPassword_Edit.Text;
            string IDCard = TxtIDCard_Edit.Text.Trim();
            string GraduateSchool = TxtGraduateSchool_Edit.Text.Trim();
            string Education = TxtEducation_Edit.Text.Trim();
            string Position = TxtPosition_Edit.Text.Trim();
            string Intro = TxtIntro_Edit.Text.Trim();

            UserID = cf.InitString(UserID);
            TeaName = cf.InitString(TeaName);
            IDCard = cf.InitString(IDCard);
            GraduateSchool = cf.InitString(GraduateSchool);
            Education = cf.InitString(Education);
            Position = cf.InitString(Position);
            Intro = cf.InitString(Intro);
            Comment = cf.InitString(Comment);
            //检测格式
            if (Success)
            {
                if (TeaName == "")
                {
                    Success = false;
                    Message = "请输入姓名";
                }
                else if (TeaName.Length > 20)
                {
                    Success = false;
                    Message = "姓名不得大于20字";
                }
            }

            if (Success)
            {
                // An empty password keeps the stored one; the update below leaves out the Password
                // column in that case.
                if (Password == "")
                { }//若空，不作修改
                else if (Password.Length > 30)
                {
                    Success = false;
                    Message = "密码不得大于30字";
                }
            }

            if (Success)
            {
                if (IDCard == "")
                {
                    Success = false;
                    Message = "请输入身份证号";
                }
                else if (IDCard.Length > 20)
                {
                    Success = false;
                    Message = "身份证号不得大于20字";
                }
            }

            if (Success && GraduateSchool.Length > 30)
            {
                Success = false;
                Message = "毕业学校不得大于30字";
            }

            if (Success && Education.Length > 30)
            {
                Success = false;
                Message = "学历不得大于30字";
            }

            if (Success && Position.Length > 30)
            {
                Success = false;
                Message = "职位不得大于30字";
            }

            if (Success && State != "Y" && State != "N")
            {
                Success = false;
                Message = "状态值设定错误";
            }

            if (Success && Intro.Length > 300)
            {
                Success = false;
                Message = "简介不得大于300字";
            }

            if (Success)
            {
                if (Comment == "")
                { Comment = " "; }
                else if (Comment.Length > 200)
                {
                    Success = false;
                    Message = "备注不得大于200字";
                }
            }


            if (Success)
            {
                //资料处理
                try
                {
                    string MyCommand = " update Teacher set TeaName='" + TeaName + "',IDCard='" + IDCard + "',";
                    MyCommand += " GraduateSchool='" + GraduateSchool + "',Education='" + Education + "',Position='" + Position + "',";
                    // The record ID is passed as the @ID SQL parameter, while the other values are
                    // placed directly into the command text.
                    MyCommand += " Intro='" + Intro + "',Comment='" + Comment + "',State='" + State + "' where ID=@ID ";

                    if (Password.Length > 0)
                    {
                        // The same update with Password set to cf.md5(Password, 32), used only
                        // when a new password was typed.
                        MyCommand = " update Teacher set TeaName='" + TeaName + "',Password='" + cf.md5(Password, 32) + "',IDCard='" + IDCard + "',";
                        MyCommand += " GraduateSchool='" + GraduateSchool + "',Education='" + Education + "',Position='" + Position + "',";
                        MyCommand += " Intro='" + Intro + "',Comment='" + Comment + "',State='" + State + "' where ID=@ID ";
                    }

                    // No ShowData call follows, so the list is refreshed only when the user
                    // returns to it through BtMenuList_Click.
                    db.ExcuteCommandSql(MyCommand, new SqlParameter("@ID", ID));
                    LabMsg.Text = "编辑老师成功[" + UserID + "]";
                }
                catch (Exception ex)
                {
                    LabMsg.Text = "编辑老师失败[" + UserID + "]" + ex.Message;
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
                }
            }
            else
            {
                LabMsg.Text = Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }
        }

        //删除所选老师
        protected void BtMenuDel_Click(object sender, EventArgs e)
        {
            bool Success = true;
            string Message = "";

            int counter = 0;
            // Collects the IDs of checked rows that passed both dependency checks; the deletes run
            // only after the whole scan is done.
            List<string> indexi = new List<string>();
            string sql = "";


            // Rows are scanned in grid order. The first checked teacher with a dependency stops
            // the loop with break, and Success becomes false, so nothing at all is deleted,
            // including teachers checked earlier.
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox ck1 = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("CheckSelect");
                string myID = GridView1.DataKeys[i].Value.ToString();//索引值
                if (ck1.Checked == true)
                {
                    //判断是否有选课资料
                    sql = "select top 1 ID from TeaMapSub where TeacherID='" + myID + "' and State<>'D' ";
                    if (db.IsExistInTable(sql) == true)
                    {
                        Success = false;
                        Message = "删除老师失败[ID:" + myID + "],其下有选课";
                        break;
                    }
                    //判断是否有班主任信息
                    if (Success)
                    {
                        // Any BS_Teacher row for the teacher blocks deletion, whatever its State.
                        sql = "select top 1 ID from BS_Teacher where TeacherID='" + myID + "' ";
                        if (db.IsExistInTable(sql) == true)
                        {
                            Success = false;
                            Message = "删除老师失败[ID:" + myID + "],其有班主任信息";
                            break;
                        }
                    }

                    // Reached only when both checks passed; counter is later used in the result
                    // message.
                    counter++;//存在笔数+1
                    indexi.Add(myID);//纪录要删除的索引
                }
            }

            //判断,若数量为0
            if (Success && counter == 0)
            {
                Success = false;
                Message = "请勾选需要删除的数据";
            }
            //判断,若数量大于0
            if (Success)
            {
                //资料删除      
                try
                {
                    //列出所有索引值
                    foreach (string ParaID in indexi)
                    {
                        if (ParaID != "")
                        {
                            //删除该老师
                            sql = "Delete from Teacher where ID='" + ParaID + "' ";
                            db.ExcuteCommandSql(sql);
                        }
                    }
                    // The grid is refreshed before the message is set, so the deletion count
                    // replaces the row-count text from ShowData.
                    ShowData();
                    Message = "删除[" + counter + "]笔数据成功";
                }
                catch (Exception ex)
                {
                    Success = false;
                    Message = "删除数据失败[" + counter + "]" + ex.Message;
                }
            }

            if (Success)
            {
                LabMsg.Text = Message;
                // Success uses the 'Info' style; every other outcome on this page uses 'Danger'.
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Info')", true);
            }
            else
            {
                LabMsg.Text = Message;
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "ChangeMsgClass('Danger')", true);
            }

            // Registered under the key "close", separate from the message script's empty key, so
            // both scripts are emitted whether the delete succeeded or failed.
            Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "close", "$(this).dialog('close')", true);
        }
    }
}
