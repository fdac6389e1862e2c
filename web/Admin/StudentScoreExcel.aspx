<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.StudentScoreExcel" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>成绩导出</h2>
    <p>学期：<asp:DropDownList ID="DDLSchTimeID" runat="server" />
       年级：<asp:DropDownList ID="DDLGrade" runat="server" />
       <asp:CheckBox ID="CheckBoxFlag" runat="server" Text="已选课学生的成绩（不勾选则列出未选必修课的学生）" /></p>
    <p><asp:Button ID="BtSearch" runat="server" Text="查询" OnClick="BtSearch_Click" />
       <asp:Button ID="BtMenuList" runat="server" Text="列表" OnClick="BtMenuList_Click" />
       <asp:Button ID="BtExport" runat="server" Text="导出Excel" OnClick="BtExport_Click" Visible="false" /></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="SubName" HeaderText="课程" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="StuNumber" HeaderText="学号" />
                <asp:BoundField DataField="StuName" HeaderText="姓名" />
                <asp:BoundField DataField="SchTimeName" HeaderText="学期" />
                <asp:BoundField DataField="SchPlaceName" HeaderText="上课地点" />
                <asp:BoundField DataField="TeaName" HeaderText="老师" />
                <asp:BoundField DataField="ScoreValue" HeaderText="成绩" />
                <asp:BoundField DataField="ExamDate" HeaderText="考试时间" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
