<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.BS_Enroll" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>录取方式</h2>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID"
        OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit">
        <Columns>
            <asp:BoundField DataField="ID" HeaderText="编号" ReadOnly="true" />
            <asp:BoundField DataField="EnrollNameCode" HeaderText="代码" ReadOnly="true" />
            <asp:BoundField DataField="EnrollName" HeaderText="录取方式" ReadOnly="true" />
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
        </Columns>
    </asp:GridView>
</asp:Content>
