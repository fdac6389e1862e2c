<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.BS_SubName" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>课程名称</h2>
    <p><asp:Button ID="BtMenuList" runat="server" Text="课程名称列表" OnClick="BtMenuList_Click" />
       <asp:Button ID="BtMenuAdd" runat="server" Text="添加课程名称" OnClick="BtMenuAdd_Click" />
       <asp:Button ID="BtMenuEdit" runat="server" Text="修改勾选的课程" OnClick="BtMenuEdit_Click" />
       <asp:Button ID="BtDel" runat="server" Text="删除勾选的课程" UseSubmitBehavior="false"
           OnClientClick="document.getElementById('DelConfirm').style.display='block'; return false;" /></p>
    <div id="DelConfirm" style="display:none">确认删除勾选的课程吗？
        <asp:Button ID="BtMenuDel" runat="server" Text="确认删除" OnClick="BtMenuDel_Click" />
        <input type="button" value="取消" onclick="document.getElementById('DelConfirm').style.display='none';" /></div>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="编号">
                    <ItemTemplate><asp:CheckBox ID="CheckSelect" runat="server" /><asp:Label ID="LabID" runat="server" Text='<%# Eval("ID") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="学习领域">
                    <ItemTemplate><%# Eval("SubjectName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="DDLSubjectName" runat="server" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课程名称">
                    <ItemTemplate><asp:Label ID="LabSubName" runat="server" Text='<%# Eval("SubName") %>' /></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtSubName" runat="server" MaxLength="20" Text='<%# Bind("SubName") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课程类型">
                    <ItemTemplate><%# Eval("SubTypeName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="DDLSubTypeName" runat="server" /></EditItemTemplate>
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
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("ShortComment") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtCommentEdit" runat="server" Text='<%# Bind("Comment") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" HeaderText="编辑" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
    <asp:Panel ID="PanelAdd" runat="server">
        <p>课程名称：<asp:TextBox ID="TxtSubName_Add" runat="server" MaxLength="20" /></p>
        <p>学习领域：<asp:DropDownList ID="DDLSubject_Add" runat="server" /></p>
        <p>课程类型：<asp:DropDownList ID="DDLSubType_Add" runat="server" /></p>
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
        <p>课程名称：<asp:TextBox ID="TxtSubName_Edit" runat="server" MaxLength="20" /></p>
        <p>学习领域：<asp:DropDownList ID="DDLSubject_Edit" runat="server" /></p>
        <p>课程类型：<asp:DropDownList ID="DDLSubType_Edit" runat="server" /></p>
        <p>状态：<asp:DropDownList ID="DDLState_Edit" runat="server">
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p>备注：<asp:TextBox ID="TxtComment_Edit" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="BT_Edit" runat="server" Text="保存" OnClick="BT_Edit_Click" /></p>
    </asp:Panel>
</asp:Content>
