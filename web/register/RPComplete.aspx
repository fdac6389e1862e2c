<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.register.RPComplete" %>
<%@ Register Src="~/Public/RHead.ascx" TagPrefix="uc" TagName="RHead" %>
<%@ Register Src="~/Public/RFooter.ascx" TagPrefix="uc" TagName="RFooter" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>25175选课系统 - 密码重设完成</title>
</head>
<body>
    <uc:RHead ID="RHead" runat="server" />
    <p>密码重设成功，请用新密码登录。</p>
    <uc:RFooter ID="RFooter" runat="server" />
</body>
</html>
