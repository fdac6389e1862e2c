<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.Student" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>学生</h2>
    <p><asp:Button ID="BtMenuList" runat="server" Text="学生列表" OnClick="BtMenuList_Click" />
       <asp:Button ID="BtMenuAdd" runat="server" Text="添加学生" OnClick="BtMenuAdd_Click" />
       <asp:Button ID="BtMenuEdit" runat="server" Text="修改所选" OnClick="BtMenuEdit_Click" />
       <asp:Button ID="BtDel" runat="server" Text="删除所选" OnClientClick="document.getElementById('DelBox').style.display='';return false;" /></p>
    <div id="DelBox" style="display:none">确认删除所勾选的学生吗？
        <asp:Button ID="BtMenuDel" runat="server" Text="确认删除" OnClick="BtMenuDel_Click" /></div>
    <p>年级：<asp:DropDownList ID="DDLGrade" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DDLGrade_SelectedIndexChanged" />
       班级：<asp:DropDownList ID="DDLClass" runat="server" />
       学号：<asp:TextBox ID="TxtSearchUser" runat="server" />
       <asp:Button ID="BtSearch" runat="server" Text="查询" OnClick="BtSearch_Click" /></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelAdd" runat="server">
        <p>学生账号：<asp:TextBox ID="TxtUserID_Add" runat="server" /></p>
        <p>姓名：<asp:TextBox ID="TxtStuName_Add" runat="server" /></p>
        <p>学号：<asp:TextBox ID="TxtStuNumber_Add" runat="server" /></p>
        <p>考号：<asp:TextBox ID="TxtStuExamNumber_Add" runat="server" /></p>
        <p>身份证号：<asp:TextBox ID="TxtIDCard_Add" runat="server" /></p>
        <p>密码：<asp:TextBox ID="TxtPassword_ADD" runat="server" TextMode="Password" /></p>
        <p>年龄：<asp:TextBox ID="TxtStuAge_Add" runat="server" /></p>
        <p>性别：<asp:DropDownList ID="DDLStuSex_Add" runat="server">
            <asp:ListItem Value="0">女</asp:ListItem>
            <asp:ListItem Value="1">男</asp:ListItem>
            <asp:ListItem Value="2">保密/不限</asp:ListItem>
        </asp:DropDownList></p>
        <p>校区：<asp:DropDownList ID="DDLSchAreaID_Add" runat="server" /></p>
        <p>课程组：<asp:DropDownList ID="DDLGroupID_Add" runat="server" /></p>
        <p>年级：<asp:DropDownList ID="DDLGradeID_Add" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DDLGradeID_Add_SelectedIndexChanged" /></p>
        <p>班级：<asp:DropDownList ID="DDLClassID_Add" runat="server" /></p>
        <p>会考证号：<asp:TextBox ID="TxtStuExamNo_Add" runat="server" /></p>
        <p>邮箱：<asp:TextBox ID="TxtStuEmail_Add" runat="server" /></p>
        <p>兴趣爱好：<asp:TextBox ID="TxtStuHobby_Add" runat="server" /></p>
        <p>毕业学校：<asp:TextBox ID="TxtStuFinishSchool_Add" runat="server" /></p>
        <p>毕业时间：<asp:TextBox ID="TxtStuFinishDate_Add" runat="server" /></p>
        <p>状态：<asp:DropDownList ID="DDLState_Add" runat="server">
            <asp:ListItem Value="">请选择</asp:ListItem>
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p>备注：<asp:TextBox ID="TxtComment_Add" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="BT_Add" runat="server" Text="添加" OnClick="BT_Add_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="PanelEdit" runat="server">
        <p>编号：<asp:TextBox ID="TxtID_Edit" runat="server" ReadOnly="true" /></p>
        <p>学生账号：<asp:TextBox ID="TxtUserID_Edit" runat="server" ReadOnly="true" /></p>
        <p>姓名：<asp:TextBox ID="TxtStuName_Edit" runat="server" /></p>
        <p>学号：<asp:TextBox ID="TxtStuNumber_Edit" runat="server" ReadOnly="true" /></p>
        <p>考号：<asp:TextBox ID="TxtStuExamNumber_Edit" runat="server" ReadOnly="true" /></p>
        <p>身份证号：<asp:TextBox ID="TxtIDCard_Edit" runat="server" /></p>
        <p>密码：<asp:TextBox ID="TxtPassword_Edit" runat="server" TextMode="Password" />（不修改请留空）</p>
        <p>年龄：<asp:TextBox ID="TxtStuAge_Edit" runat="server" /></p>
        <p>性别：<asp:DropDownList ID="DDLStuSex_Edit" runat="server">
            <asp:ListItem Value="0">女</asp:ListItem>
            <asp:ListItem Value="1">男</asp:ListItem>
            <asp:ListItem Value="2">保密/不限</asp:ListItem>
        </asp:DropDownList></p>
        <p>校区：<asp:DropDownList ID="DDLSchAreaID_Edit" runat="server" /></p>
        <p>课程组：<asp:DropDownList ID="DDLGroupID_Edit" runat="server" /></p>
        <p>年级：<asp:DropDownList ID="DDLGradeID_Edit" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DDLGradeID_Edit_SelectedIndexChanged" /></p>
        <p>班级：<asp:DropDownList ID="DDLClassID_Edit" runat="server" /></p>
        <p>会考证号：<asp:TextBox ID="TxtStuExamNo_Edit" runat="server" /></p>
        <p>邮箱：<asp:TextBox ID="TxtStuEmail_Edit" runat="server" /></p>
        <p>兴趣爱好：<asp:TextBox ID="TxtStuHobby_Edit" runat="server" /></p>
        <p>毕业学校：<asp:TextBox ID="TxtStuFinishSchool_Edit" runat="server" /></p>
        <p>毕业时间：<asp:TextBox ID="TxtStuFinishDate_Edit" runat="server" /></p>
        <p>状态：<asp:DropDownList ID="DDLState_Edit" runat="server">
            <asp:ListItem Value="">请选择</asp:ListItem>
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p>备注：<asp:TextBox ID="TxtComment_Edit" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="BT_Edit" runat="server" Text="保存" OnClick="BT_Edit_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="选择">
                    <ItemTemplate><asp:CheckBox ID="CheckSelect" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="UserID" HeaderText="账号" ReadOnly="true" />
                <asp:BoundField DataField="StuNumber" HeaderText="学号" ReadOnly="true" />
                <asp:TemplateField HeaderText="姓名">
                    <ItemTemplate><%# Eval("StuName") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtStuName" runat="server" Text='<%# Bind("StuName") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="密码">
                    <ItemTemplate><%# Eval("Password") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtPassword" runat="server" TextMode="Password" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="性别">
                    <ItemTemplate><%# Eval("StuSexName") %></ItemTemplate>
                    <EditItemTemplate>
                        <asp:DropDownList ID="DDLStuSex" runat="server" SelectedValue='<%# Bind("StuSex") %>'>
                            <asp:ListItem Value="0">女</asp:ListItem>
                            <asp:ListItem Value="1">男</asp:ListItem>
                            <asp:ListItem Value="2">保密/不限</asp:ListItem>
                        </asp:DropDownList>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="SchAreaName" HeaderText="校区" ReadOnly="true" />
                <asp:BoundField DataField="GroupName" HeaderText="课程组" ReadOnly="true" />
                <asp:BoundField DataField="GradeName" HeaderText="年级" ReadOnly="true" />
                <asp:TemplateField HeaderText="班级">
                    <ItemTemplate><%# Eval("ClassName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="DDLClassName" runat="server" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("State") %></ItemTemplate>
                    <EditItemTemplate>
                        <asp:DropDownList ID="DDLState" runat="server" SelectedValue='<%# Bind("State") %>'>
                            <asp:ListItem Value="Y">Y</asp:ListItem>
                            <asp:ListItem Value="N">N</asp:ListItem>
                        </asp:DropDownList>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="StuExamNumber" HeaderText="考号" ReadOnly="true" />
                <asp:BoundField DataField="IDCard" HeaderText="身份证号" ReadOnly="true" />
                <asp:CommandField ShowEditButton="true" HeaderText="编辑" EditText="编辑" UpdateText="更新" CancelText="取消" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
