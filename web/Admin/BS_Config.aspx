<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.BS_Config" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>系统参数</h2>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true" PageSize="20"
        OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
        OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
        <Columns>
            <asp:BoundField DataField="ID" HeaderText="ID" ReadOnly="true" />
            <asp:BoundField DataField="ConfigCode" HeaderText="代码" ReadOnly="true" />
            <asp:BoundField DataField="ConfigName" HeaderText="项目" ReadOnly="true" />
            <asp:TemplateField HeaderText="设定值">
                <ItemTemplate><%# Eval("ConfigValue") %></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="TxtConfigValueEdit" runat="server" Text='<%# Bind("ConfigValue") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="Comment" HeaderText="说明" ReadOnly="true" />
            <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" HeaderText="编辑" />
        </Columns>
    </asp:GridView>
</asp:Content>
