<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.register.RPReply" %>
<%@ Register Src="~/Public/RHead.ascx" TagPrefix="uc" TagName="RHead" %>
<%@ Register Src="~/Public/RFooter.ascx" TagPrefix="uc" TagName="RFooter" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>25175选课系统 - 重设密码</title>
</head>
<body>
    <uc:RHead ID="RHead" runat="server" />
    <form id="from1" runat="server">
        <h2>重设管理员密码</h2>
        <p>管理员账号：<asp:TextBox ID="TxtUserID" runat="server" ReadOnly="true" /></p>
        <p>新密码：<asp:TextBox ID="txtt_pass" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtt_pass" ErrorMessage="请输入新密码" Display="Dynamic" /></p>
        <p>确认新密码：<asp:TextBox ID="txtt_pass2" runat="server" TextMode="Password" />
            <asp:CompareValidator ID="cbpass" runat="server" ControlToValidate="txtt_pass2" ControlToCompare="txtt_pass" ErrorMessage="两次输入的密码不一致" Display="Dynamic" /></p>
        <p><asp:Button ID="btnUpdate" runat="server" Text="重设密码" OnClick="btnUpdate_Click" /></p>
    </form>
    <uc:RFooter ID="RFooter" runat="server" />
</body>
</html>
