<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.TeaIndex" MasterPageFile="~/Teacher/SiteTeaMenu.Master" %>
<asp:Content ContentPlaceHolderID="TeaContentPlace" runat="server">
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <h3>个人资料</h3>
    <table>
        <tr><td>账号</td><td><asp:Label ID="LabUserID" runat="server" /></td><td>姓名</td><td><asp:Label ID="LabTeaName" runat="server" /></td></tr>
        <tr><td>身份证号</td><td><asp:Label ID="LabIDCard" runat="server" /></td><td>毕业学校</td><td><asp:Label ID="LabGraduateSchool" runat="server" /></td></tr>
        <tr><td>学历</td><td><asp:Label ID="LabEducation" runat="server" /></td><td>职位</td><td><asp:Label ID="LabPosition" runat="server" /></td></tr>
        <tr><td>简介</td><td colspan="3"><asp:Label ID="LabIntro" runat="server" /></td></tr>
        <tr><td>备注</td><td colspan="3"><asp:Label ID="LabComment" runat="server" /></td></tr>
        <tr><td>班主任</td><td colspan="3"><asp:Label ID="LabBSTeaName" runat="server" /></td></tr>
        <tr><td>我的开课</td><td colspan="3"><asp:Label ID="LabTeaMapSub" runat="server" /></td></tr>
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
