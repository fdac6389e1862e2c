<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.AdminLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title><%= LocalSiteName %> - 管理登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><%= LocalSiteName %></h1>
        <p>账号：<asp:TextBox ID="TxtUserID" runat="server" MaxLength="20" /></p>
        <p>密码：<asp:TextBox ID="TxtPassWord" runat="server" TextMode="Password" /></p>
        <p><asp:Button ID="BT_Login" runat="server" Text="登录" OnClick="BT_Login_Click" /></p>
        <p><asp:Label ID="LabMsg" runat="server" /></p>
        <p><a href="<%= SitePoweredUrl %>"><%= LocalSiteFooter %></a></p>
    </form>
</body>
</html>
