<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.StuIndex" MasterPageFile="~/Student/StuHall.Master" %>
<asp:Content ContentPlaceHolderID="StuContentPlace" runat="server">
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <h3>个人资料</h3>
    <table>
        <tr><td>账号</td><td><asp:Label ID="LabUserID" runat="server" /></td><td>姓名</td><td><asp:Label ID="LabStuName" runat="server" /></td></tr>
        <tr><td>性别</td><td><asp:Label ID="LabStuSex" runat="server" /></td><td>身份证号</td><td><asp:Label ID="LabIDCard" runat="server" /></td></tr>
        <tr><td>学号</td><td><asp:Label ID="LabStuNumber" runat="server" /></td><td>考号</td><td><asp:Label ID="LabStuExamNumber" runat="server" /></td></tr>
        <tr><td>会考证号</td><td><asp:Label ID="LabStuExamNo" runat="server" /></td><td>校区</td><td><asp:Label ID="LabSchAreaName" runat="server" /></td></tr>
        <tr><td>开课组/系</td><td><asp:Label ID="LabGroupName" runat="server" /></td><td>班级</td><td><asp:Label ID="LabClassName" runat="server" /></td></tr>
        <tr><td>班主任</td><td><asp:Label ID="LabTeaName" runat="server" /></td><td>邮箱</td><td><asp:Label ID="LabStuEmail" runat="server" /></td></tr>
        <tr><td>毕业学校</td><td><asp:Label ID="LabStuFinishSchool" runat="server" /></td><td>毕业时间</td><td><asp:Label ID="LabStuFinishDate" runat="server" /></td></tr>
        <tr><td>兴趣爱好</td><td colspan="3"><asp:Label ID="LabStuHobby" runat="server" /></td></tr>
        <tr><td>备注</td><td colspan="3"><asp:Label ID="LabComment" runat="server" /></td></tr>
        <tr><td>班级人数</td><td colspan="3"><asp:Label ID="LabClassStatistics" runat="server" /></td></tr>
        <tr><td>我的申请</td><td colspan="3"><asp:Label ID="LabStuMapSub" runat="server" /></td></tr>
    </table>
    <h3>公告</h3>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" OnPageIndexChanging="GridView1_PageIndexChanging">
        <Columns>
            <asp:BoundField DataField="NoTitle" HeaderText="标题" />
            <asp:BoundField DataField="NoDate" HeaderText="发布时间" />
            <asp:BoundField DataField="Hits" HeaderText="点击" />
        </Columns>
    </asp:GridView>
</asp:Content>
