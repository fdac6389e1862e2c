<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.BS_Class" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>班级</h2>
    <p><asp:Button ID="BtMenuList" runat="server" Text="班级列表" OnClick="BtMenuList_Click" />
       <asp:Button ID="BtMenuAdd" runat="server" Text="添加班级" OnClick="BtMenuAdd_Click" /></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="ID" HeaderText="编号" ReadOnly="true" />
                <asp:BoundField DataField="ClassName" HeaderText="班级名称" />
                <asp:TemplateField HeaderText="年级">
                    <ItemTemplate><%# Eval("GradeName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="DDLGradeName" runat="server" /></EditItemTemplate>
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
                <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="true" ButtonType="Link" DeleteText="删除" HeaderText="删除" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
    <asp:Panel ID="PanelAdd" runat="server">
        <p>年级：<asp:DropDownList ID="DDLGradeName_Add" runat="server" /></p>
        <p>班级名称：<asp:TextBox ID="TxtClassName_Add" runat="server" MaxLength="20" /></p>
        <p>状态：<asp:DropDownList ID="DDLState_Add" runat="server">
            <asp:ListItem Value="">请选择</asp:ListItem>
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p><asp:Button ID="BT_Add" runat="server" Text="添加" OnClick="BT_Add_Click" /></p>
    </asp:Panel>
</asp:Content>
