<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.index" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>管理首页</h2>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <table>
        <tr><td>账号</td><td><asp:Label ID="LabUserID" runat="server" /></td></tr>
        <tr><td>姓名</td><td><asp:Label ID="LabUserName" runat="server" /></td></tr>
        <tr><td>修改时间</td><td><asp:Label ID="LabEditDate" runat="server" /></td></tr>
        <tr><td>登录时间</td><td><asp:Label ID="LabLoginDate" runat="server" /></td></tr>
    </table>
    <h3>系统统计</h3>
    <table>
        <tr><td>学生数</td><td><asp:Label ID="LabStudent" runat="server" /></td></tr>
        <tr><td>班级数</td><td><asp:Label ID="LabClass" runat="server" /></td></tr>
        <tr><td>上课地点数</td><td><asp:Label ID="LabSchPlace" runat="server" /></td></tr>
        <tr><td>开课数</td><td><asp:Label ID="LabTeaMapSub" runat="server" /></td></tr>
        <tr><td>老师数</td><td><asp:Label ID="LabTeacher" runat="server" /></td></tr>
        <tr><td>禁选学生数</td><td><asp:Label ID="LabUnSignStu" runat="server" /></td></tr>
        <tr><td>选课申请数</td><td><asp:Label ID="LabStuMapSub" runat="server" /></td></tr>
        <tr><td>课程名称数</td><td><asp:Label ID="LabSubName" runat="server" /></td></tr>
    </table>
</asp:Content>
