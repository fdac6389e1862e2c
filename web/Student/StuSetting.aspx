<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.StuSetting" MasterPageFile="~/Student/StuHall.Master" %>
<asp:Content ContentPlaceHolderID="StuContentPlace" runat="server">
    <h3>个人设置</h3>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <table>
        <tr><td>编号</td><td><asp:TextBox ID="TxtID" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>账号</td><td><asp:TextBox ID="TxtUserID" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>学号</td><td><asp:TextBox ID="TxtStuNumber" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>考号</td><td><asp:TextBox ID="TxtStuExamNumber" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>身份证号</td><td><asp:TextBox ID="TxtIDCard" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>姓名</td><td><asp:TextBox ID="TxtStuName" runat="server" MaxLength="20" /></td></tr>
        <tr><td>密码</td><td><asp:TextBox ID="TxtPassword" runat="server" TextMode="Password" MaxLength="30" /> 不修改请留空</td></tr>
        <tr><td>性别</td><td><asp:DropDownList ID="DDLStuSex" runat="server" Enabled="false">
            <asp:ListItem Value="0">女</asp:ListItem><asp:ListItem Value="1">男</asp:ListItem><asp:ListItem Value="2">保密</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>年龄</td><td><asp:TextBox ID="TxtStuAge" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>校区</td><td><asp:TextBox ID="TxtSchAreaID" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>开课组/系</td><td><asp:TextBox ID="TxtGroupID" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>班级</td><td><asp:TextBox ID="TxtClassID" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>会考证号</td><td><asp:TextBox ID="TxtStuExamNo" runat="server" MaxLength="30" /></td></tr>
        <tr><td>邮箱</td><td><asp:TextBox ID="TxtStuEmail" runat="server" MaxLength="100" /></td></tr>
        <tr><td>兴趣爱好</td><td><asp:TextBox ID="TxtStuHobby" runat="server" MaxLength="100" /></td></tr>
        <tr><td>毕业学校</td><td><asp:TextBox ID="TxtStuFinishSchool" runat="server" MaxLength="50" /></td></tr>
        <tr><td>毕业时间</td><td><asp:TextBox ID="TxtStuFinishDate" runat="server" MaxLength="10" /></td></tr>
        <tr><td>备注</td><td><asp:TextBox ID="TxtComment" runat="server" TextMode="MultiLine" /></td></tr>
        <tr><td>状态</td><td><asp:DropDownList ID="DDLState" runat="server" Enabled="false">
            <asp:ListItem Value="Y">正常</asp:ListItem><asp:ListItem Value="N">停用</asp:ListItem>
        </asp:DropDownList></td></tr>
    </table>
    <p><asp:Button ID="BT_Edit" runat="server" Text="保存" OnClick="BT_Edit_Click" /></p>
</asp:Content>
