<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.UserLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title><%= LocalSiteName %> - 登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><%= LocalSiteName %></h1>
        <asp:RadioButtonList ID="RBLUserType" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="Tea" Selected="True">老师</asp:ListItem>
            <asp:ListItem Value="Stu">学生</asp:ListItem>
        </asp:RadioButtonList>
        <p>账号：<asp:TextBox ID="TxtUserID" runat="server" MaxLength="20" /></p>
        <p>密码：<asp:TextBox ID="TxtPassWord" runat="server" TextMode="Password" /></p>
        <p><asp:Button ID="BT_Login" runat="server" Text="登录" OnClick="BT_Login_Click" /></p>
        <p><asp:Label ID="LabMsg" runat="server" /></p>
        <p><a href="<%= SitePoweredUrl %>"><%= LocalSiteFooter %></a></p>
    </form>
</body>
</html>
