<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.Setting" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>个人设置</h2>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <table>
        <tr><td>ID</td><td><asp:TextBox ID="TxtID" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>账号</td><td><asp:TextBox ID="TxtUserID" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>姓名</td><td><asp:TextBox ID="TxtUserName" runat="server" /></td></tr>
        <tr><td>密码</td><td><asp:TextBox ID="TxtPassWord" runat="server" TextMode="Password" />（不修改请留空）</td></tr>
        <tr><td>状态</td><td><asp:DropDownList ID="DDLState" runat="server">
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>修改时间</td><td><asp:TextBox ID="TxtEditDate" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>登录时间</td><td><asp:TextBox ID="TxtLoginDate" runat="server" ReadOnly="true" /></td></tr>
    </table>
    <p><asp:Button ID="BT_Add" runat="server" Text="保存" OnClick="BT_Add_Click" /></p>
</asp:Content>
