<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.BS_Period" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>学时</h2>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <p><asp:Button ID="Button1" runat="server" Text="添加学时" OnClick="Button1_Click" /></p>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="ID" HeaderText="编号" ReadOnly="true" />
                <asp:BoundField DataField="PeriodName" HeaderText="学时" />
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
                <asp:CommandField ShowDeleteButton="true" ButtonType="Link" DeleteText="删除" HeaderText="删除" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
    <asp:Panel ID="PanelAdd" runat="server">
        <p>学时：<asp:TextBox ID="TxtSubName" runat="server" MaxLength="20" /></p>
        <p>状态：<asp:DropDownList ID="DDLState" runat="server">
            <asp:ListItem Value="">请选择</asp:ListItem>
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p>备注：<asp:TextBox ID="TxtComment" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="BT_Add" runat="server" Text="添加" OnClick="BT_Add_Click" />
           <asp:Button ID="Button2" runat="server" Text="返回列表" OnClick="Button2_Click" /></p>
    </asp:Panel>
</asp:Content>
