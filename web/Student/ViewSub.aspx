<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.ViewSub" MasterPageFile="~/Student/StuHall.Master" %>
<asp:Content ContentPlaceHolderID="StuContentPlace" runat="server">
    <h3>课程详情</h3>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server" Visible="false">
        <asp:TextBox ID="TxtSubNameID" runat="server" Visible="false" />
        <table>
            <tr><td>选课简述</td><td><asp:Label ID="LabSubTitle" runat="server" /></td></tr>
            <tr><td>课程</td><td><asp:Label ID="LabSubName" runat="server" /></td></tr>
            <tr><td>老师</td><td><asp:Label ID="LabTeacher" runat="server" /></td></tr>
            <tr><td>上课学期</td><td><asp:Label ID="LabSchTime" runat="server" /></td></tr>
            <tr><td>上课地点</td><td><asp:Label ID="LabPlace" runat="server" /></td></tr>
            <tr><td>报名开始时间</td><td><asp:Label ID="LabStuApplyS" runat="server" /></td></tr>
            <tr><td>报名结束时间</td><td><asp:Label ID="LabStuApplyE" runat="server" /></td></tr>
            <tr><td>考试时间</td><td><asp:Label ID="LabExamDate" runat="server" /></td></tr>
            <tr><td>报名方式</td><td><asp:Label ID="LabSignType" runat="server" /></td></tr>
            <tr><td>课程属性</td><td><asp:Label ID="LabSubProperty" runat="server" /></td></tr>
            <tr><td>开课组/系</td><td><asp:Label ID="LabGroup" runat="server" /></td></tr>
            <tr><td>校区</td><td><asp:Label ID="LabSchArea" runat="server" /></td></tr>
            <tr><td>录取方式</td><td><asp:Label ID="LabEnroll" runat="server" /></td></tr>
            <tr><td>教材</td><td><asp:Label ID="LabTextBook" runat="server" /></td></tr>
            <tr><td>考核方式</td><td><asp:Label ID="LabEndType" runat="server" /></td></tr>
            <tr><td>性别</td><td><asp:Label ID="LabSexID" runat="server" /></td></tr>
            <tr><td>学时</td><td><asp:Label ID="LabSubPeriod" runat="server" /></td></tr>
            <tr><td>限定人数</td><td><asp:Label ID="LabStuQuantity" runat="server" /></td></tr>
            <tr><td>申请人数</td><td><asp:Label ID="LabApplyQuantity" runat="server" /></td></tr>
            <tr><td>上课年级</td><td><asp:CheckBoxList ID="CBLGrade" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周一</td><td><asp:CheckBoxList ID="CBLWeekDay1" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周二</td><td><asp:CheckBoxList ID="CBLWeekDay2" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周三</td><td><asp:CheckBoxList ID="CBLWeekDay3" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周四</td><td><asp:CheckBoxList ID="CBLWeekDay4" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周五</td><td><asp:CheckBoxList ID="CBLWeekDay5" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周六</td><td><asp:CheckBoxList ID="CBLWeekDay6" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周日</td><td><asp:CheckBoxList ID="CBLWeekDay7" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>限制要求</td><td><asp:CheckBoxList ID="CBLLimits" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /><asp:Label ID="LabLimit" runat="server" /></td></tr>
            <tr><td>备注</td><td><asp:Label ID="LabComment" runat="server" /></td></tr>
        </table>
        <p><asp:Button ID="BT_Add" runat="server" Text="申请" OnClick="BT_Add_Click" /></p>
    </asp:Panel>
</asp:Content>
