<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.BS_Admin" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>管理员账号</h2>
    <p><asp:Button ID="Button1" runat="server" Text="添加管理员" OnClick="Button1_Click" />
       <asp:Button ID="Button2" runat="server" Text="管理员列表" OnClick="Button2_Click" /></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelAdd" runat="server">
        <p>管理员账号：<asp:TextBox ID="TxtUserID" runat="server" /></p>
        <p>姓名：<asp:TextBox ID="TxtUserName" runat="server" /></p>
        <p>密码：<asp:TextBox ID="TxtPassWord" runat="server" TextMode="Password" /></p>
        <p>状态：<asp:DropDownList ID="DDLState" runat="server">
            <asp:ListItem Value="">请选择</asp:ListItem>
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p><asp:Button ID="BT_Add" runat="server" Text="添加" OnClick="BT_Add_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="UserID" HeaderText="账号" ReadOnly="true" />
                <asp:BoundField DataField="UserName" HeaderText="姓名" />
                <asp:TemplateField HeaderText="密码">
                    <ItemTemplate><%# Eval("PassWord") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtPassWord" runat="server" TextMode="Password" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="EditDate" HeaderText="修改时间" ReadOnly="true" DataFormatString="{0:yyyy-MM-dd HH:mm:ss}" />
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
</asp:Content>
