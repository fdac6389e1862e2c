<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.BS_UnSignStu" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>禁选学生</h2>
    <p><asp:Button ID="BtMenuList" runat="server" Text="禁选列表" OnClick="BtMenuList_Click" />
       <asp:Button ID="BtMenuAdd" runat="server" Text="添加禁选" OnClick="BtMenuAdd_Click" />
       <asp:TextBox ID="TxtSearchUser" runat="server" />
       <asp:Button ID="BtSearch" runat="server" Text="按账号查询" OnClick="BtSearch_Click" /></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelAdd" runat="server">
        <p>学生姓名：<asp:TextBox ID="TxtSearch" runat="server" />
           <asp:Button ID="BT_FindStu" runat="server" Text="查找学生" OnClick="BT_FindTea_Click" /></p>
        <p>学生：<asp:DropDownList ID="DDLStuName_Add" runat="server" /></p>
        <p><asp:CheckBox ID="ChkSub" runat="server" Text="禁选所有课程" AutoPostBack="true" OnCheckedChanged="ChkSub_CheckedChanged" /></p>
        <p>课程：<asp:DropDownList ID="DDLSubName_Add" runat="server" /></p>
        <p>备注：<asp:TextBox ID="TxtComment_Add" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="BT_Add" runat="server" Text="添加" OnClick="BT_Add_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="UserID" HeaderText="账号" ReadOnly="true" />
                <asp:BoundField DataField="StuName" HeaderText="姓名" ReadOnly="true" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" ReadOnly="true" />
                <asp:BoundField DataField="StuNumber" HeaderText="学号" ReadOnly="true" />
                <asp:BoundField DataField="SubName" HeaderText="禁选课程" ReadOnly="true" />
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("ShortComment") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtComment" runat="server" Text='<%# Bind("Comment") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="true" HeaderText="编辑" EditText="编辑" UpdateText="更新" CancelText="取消" />
                <asp:CommandField ShowDeleteButton="true" ButtonType="Link" HeaderText="删除" DeleteText="删除" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
