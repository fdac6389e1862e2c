<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.RegInfo" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>注册信息</h2>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <table>
        <tr><td>客户名称</td><td><asp:Label ID="LabCustName" runat="server" /></td></tr>
        <tr><td>域名</td><td><asp:Label ID="LabDomainName" runat="server" /></td></tr>
        <tr><td>MAC</td><td><asp:Label ID="LabMAC" runat="server" /></td></tr>
        <tr><td>机器名</td><td><asp:Label ID="LabIPName" runat="server" /></td></tr>
        <tr><td>HID</td><td><asp:Label ID="LabHID" runat="server" /></td></tr>
        <tr><td>MAC码</td><td><asp:Label ID="LabMACCode" runat="server" /></td></tr>
        <tr><td>注册时间</td><td><asp:Label ID="LabAddTime" runat="server" /></td></tr>
        <tr><td>到期时间</td><td><asp:Label ID="LabEndTime" runat="server" /></td></tr>
        <tr><td>联系人</td><td><asp:Label ID="LabContacts" runat="server" /></td></tr>
        <tr><td>QQ</td><td><asp:Label ID="LabQQ" runat="server" /></td></tr>
        <tr><td>电话</td><td><asp:Label ID="LabTelePhone" runat="server" /></td></tr>
        <tr><td>邮箱</td><td><asp:Label ID="LabEmail" runat="server" /></td></tr>
    </table>
</asp:Content>
