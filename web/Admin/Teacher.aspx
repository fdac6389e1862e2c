<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.Teacher" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>老师</h2>
    <p><asp:Button ID="BtMenuList" runat="server" Text="老师列表" OnClick="BtMenuList_Click" />
       <asp:Button ID="BtMenuAdd" runat="server" Text="添加老师" OnClick="BtMenuAdd_Click" />
       <asp:Button ID="BtMenuEdit" runat="server" Text="修改所选" OnClick="BtMenuEdit_Click" />
       <asp:Button ID="BtDel" runat="server" Text="删除所选" OnClientClick="document.getElementById('DelBox').style.display='';return false;" />
       <asp:TextBox ID="TxtSearchUser" runat="server" />
       <asp:Button ID="BtSearch" runat="server" Text="按姓名查询" OnClick="BtSearch_Click" /></p>
    <div id="DelBox" style="display:none">确认删除所勾选的老师吗？
        <asp:Button ID="BtMenuDel" runat="server" Text="确认删除" OnClick="BtMenuDel_Click" /></div>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelAdd" runat="server">
        <p>老师账号：<asp:TextBox ID="TxtUserID_Add" runat="server" /></p>
        <p>姓名：<asp:TextBox ID="TxtUserName_Add" runat="server" /></p>
        <p>密码：<asp:TextBox ID="TxtPassword_ADD" runat="server" TextMode="Password" /></p>
        <p>身份证号：<asp:TextBox ID="TxtIDCard_Add" runat="server" /></p>
        <p>毕业学校：<asp:TextBox ID="TxtGraduteSchool_Add" runat="server" /></p>
        <p>学历：<asp:TextBox ID="TxtEducation_Add" runat="server" /></p>
        <p>职位：<asp:TextBox ID="TxtPosition_Add" runat="server" /></p>
        <p>状态：<asp:DropDownList ID="DDLState_Add" runat="server">
            <asp:ListItem Value="">请选择</asp:ListItem>
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p>简介：<asp:TextBox ID="TxtIntro_Add" runat="server" TextMode="MultiLine" /></p>
        <p>备注：<asp:TextBox ID="TxtComment_Add" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="BT_Add" runat="server" Text="添加" OnClick="BT_Add_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="PanelEdit" runat="server">
        <p>编号：<asp:TextBox ID="TxtID_Edit" runat="server" ReadOnly="true" /></p>
        <p>老师账号：<asp:TextBox ID="TxtUserID_Edit" runat="server" ReadOnly="true" /></p>
        <p>姓名：<asp:TextBox ID="TxtUserName_Edit" runat="server" /></p>
        <p>密码：<asp:TextBox ID="TxtPassword_Edit" runat="server" TextMode="Password" />（不修改请留空）</p>
        <p>身份证号：<asp:TextBox ID="TxtIDCard_Edit" runat="server" /></p>
        <p>毕业学校：<asp:TextBox ID="TxtGraduateSchool_Edit" runat="server" /></p>
        <p>学历：<asp:TextBox ID="TxtEducation_Edit" runat="server" /></p>
        <p>职位：<asp:TextBox ID="TxtPosition_Edit" runat="server" /></p>
        <p>状态：<asp:DropDownList ID="DDLState_Edit" runat="server">
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p>简介：<asp:TextBox ID="TxtIntro_Edit" runat="server" TextMode="MultiLine" /></p>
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
                <asp:TemplateField HeaderText="姓名">
                    <ItemTemplate><%# Eval("TeaName") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtUserName" runat="server" Text='<%# Bind("TeaName") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="密码">
                    <ItemTemplate><%# Eval("Password") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtPassword" runat="server" TextMode="Password" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="身份证号">
                    <ItemTemplate><%# Eval("IDCard") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtIDCard" runat="server" Text='<%# Bind("IDCard") %>' /></EditItemTemplate>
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
                <asp:BoundField DataField="IsT" HeaderText="班主任" ReadOnly="true" />
                <asp:CommandField ShowEditButton="true" HeaderText="编辑" EditText="编辑" UpdateText="更新" CancelText="取消" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
