<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.register.Register" %>
<%@ Register Src="~/Public/RHead.ascx" TagPrefix="uc" TagName="RHead" %>
<%@ Register Src="~/Public/RFooter.ascx" TagPrefix="uc" TagName="RFooter" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>25175选课系统 - 授权注册</title>
</head>
<body>
    <uc:RHead ID="RHead" runat="server" />
    <form id="from1" runat="server">
        <h2>申请软件授权</h2>
        <p>客户名称：<asp:TextBox ID="TxtCustName" runat="server" />
            <asp:RequiredFieldValidator ID="rfvCustName" runat="server" ControlToValidate="TxtCustName" ErrorMessage="请输入客户名称" Display="Dynamic" /></p>
        <p>联系人：<asp:TextBox ID="TxtContacts" runat="server" />
            <asp:RequiredFieldValidator ID="rfvTxtContacts" runat="server" ControlToValidate="TxtContacts" ErrorMessage="请输入联系人" Display="Dynamic" /></p>
        <p>QQ：<asp:TextBox ID="TxtQQ" runat="server" />
            <asp:RequiredFieldValidator ID="rfvQQ" runat="server" ControlToValidate="TxtQQ" ErrorMessage="请输入QQ" Display="Dynamic" /></p>
        <p>电话：<asp:TextBox ID="TxtTelePhone" runat="server" />
            <asp:RequiredFieldValidator ID="rfvTxtTelePhone" runat="server" ControlToValidate="TxtTelePhone" ErrorMessage="请输入电话" Display="Dynamic" /></p>
        <p>邮箱：<asp:TextBox ID="TxtEmail" runat="server" />
            <asp:RequiredFieldValidator ID="rfvTxtEmail" runat="server" ControlToValidate="TxtEmail" ErrorMessage="请输入邮箱" Display="Dynamic" /></p>
        <p>管理员账号：<asp:TextBox ID="txtt_user" runat="server" MaxLength="20" />
            <asp:RequiredFieldValidator ID="rfvt_user" runat="server" ControlToValidate="txtt_user" ErrorMessage="请输入管理员账号" Display="Dynamic" />
            <asp:RegularExpressionValidator ID="revtxtu_user" runat="server" ControlToValidate="txtt_user" ValidationExpression="^[A-Za-z0-9_]{1,20}$" ErrorMessage="账号只能为1~20位字母、数字或下划线" Display="Dynamic" /></p>
        <p>密码：<asp:TextBox ID="txtt_pass" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="rfvt_pass" runat="server" ControlToValidate="txtt_pass" ErrorMessage="请输入密码" Display="Dynamic" /></p>
        <p>确认密码：<asp:TextBox ID="txtt_pass2" runat="server" TextMode="Password" />
            <asp:CompareValidator ID="cbpass" runat="server" ControlToValidate="txtt_pass2" ControlToCompare="txtt_pass" ErrorMessage="两次输入的密码不一致" Display="Dynamic" /></p>
        <p><asp:Button ID="btnSubmit" runat="server" Text="申请授权" OnClick="btnSubmit_Click" /></p>
    </form>
    <uc:RFooter ID="RFooter" runat="server" />
</body>
</html>
