<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.register.RegisterComplete" %>
<%@ Register Src="~/Public/RHead.ascx" TagPrefix="uc" TagName="RHead" %>
<%@ Register Src="~/Public/RFooter.ascx" TagPrefix="uc" TagName="RFooter" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>25175选课系统 - 授权注册完成</title>
</head>
<body>
    <uc:RHead ID="RHead" runat="server" />
    <p>本软件已完成授权注册。</p>
    <uc:RFooter ID="RFooter" runat="server" />
</body>
</html>
