<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.TeaSetting" MasterPageFile="~/Teacher/SiteTeaMenu.Master" %>
<asp:Content ContentPlaceHolderID="TeaContentPlace" runat="server">
    <h3>个人设置</h3>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <table>
        <tr><td>编号</td><td><asp:TextBox ID="TxtID" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>账号</td><td><asp:TextBox ID="TxtUserID" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>姓名</td><td><asp:TextBox ID="TxtUserName" runat="server" MaxLength="20" /></td></tr>
        <tr><td>密码</td><td><asp:TextBox ID="TxtPassword" runat="server" TextMode="Password" MaxLength="30" /> 不修改请留空</td></tr>
        <tr><td>身份证号</td><td><asp:TextBox ID="TxtIDCard" runat="server" MaxLength="30" /></td></tr>
        <tr><td>毕业学校</td><td><asp:TextBox ID="TxtGraduateSchool" runat="server" MaxLength="30" /></td></tr>
        <tr><td>学历</td><td><asp:TextBox ID="TxtEducation" runat="server" MaxLength="30" /></td></tr>
        <tr><td>职位</td><td><asp:TextBox ID="TxtPosition" runat="server" MaxLength="30" /></td></tr>
        <tr><td>简介</td><td><asp:TextBox ID="TxtIntro" runat="server" TextMode="MultiLine" /></td></tr>
        <tr><td>备注</td><td><asp:TextBox ID="TxtComment" runat="server" TextMode="MultiLine" /></td></tr>
    </table>
    <p><asp:Button ID="BT_Edit" runat="server" Text="保存" OnClick="BT_Edit_Click" /></p>
</asp:Content>
