<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.ReleaseSub" MasterPageFile="~/Teacher/SiteTeaMenu.Master" %>
<asp:Content ContentPlaceHolderID="TeaContentPlace" runat="server">
    <h3>开设课程</h3>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <table>
        <tr><td>选课简述</td><td><asp:TextBox ID="TxtSubTitle" runat="server" MaxLength="50" /></td></tr>
        <tr><td>课程</td><td><asp:DropDownList ID="DDLSubNameID" runat="server" /></td></tr>
        <tr><td>老师</td><td><asp:DropDownList ID="DDLTeacherID" runat="server" /></td></tr>
        <tr><td>上课学期</td><td><asp:DropDownList ID="DDLSchTimeID" runat="server" /></td></tr>
        <tr><td>上课地点</td><td><asp:DropDownList ID="DDLPlaceID" runat="server" /></td></tr>
        <tr><td>学时</td><td><asp:TextBox ID="TxtSubPeriod" runat="server" /></td></tr>
        <tr><td>限定人数</td><td><asp:TextBox ID="TxtStuQuantity" runat="server" /></td></tr>
        <tr><td>报名开始时间</td><td><asp:TextBox ID="TxtStuApplyS" runat="server" /> (yyyy-MM-dd HH:mm:ss)</td></tr>
        <tr><td>报名结束时间</td><td><asp:TextBox ID="TxtStuApplyE" runat="server" /></td></tr>
        <tr><td>考试时间</td><td><asp:TextBox ID="TxtExamDate" runat="server" /></td></tr>
        <tr><td>报名方式</td><td><asp:DropDownList ID="DDLSignTypeID" runat="server">
            <asp:ListItem Value="0">网上报名</asp:ListItem><asp:ListItem Value="1">线下报名</asp:ListItem><asp:ListItem Value="2">不限</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>课程属性</td><td><asp:DropDownList ID="DDLSubPropertyID" runat="server" /></td></tr>
        <tr><td>开课组/系</td><td><asp:DropDownList ID="DDLGroupID" runat="server" /></td></tr>
        <tr><td>校区</td><td><asp:DropDownList ID="DDLSchAreaID" runat="server" /></td></tr>
        <tr><td>录取方式</td><td><asp:DropDownList ID="DDLEnrollID" runat="server">
            <asp:ListItem Value="0">按时间</asp:ListItem><asp:ListItem Value="1">老师甄选</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>教材</td><td><asp:DropDownList ID="DDLTextBookID" runat="server" /></td></tr>
        <tr><td>考核方式</td><td><asp:DropDownList ID="DDLEndType" runat="server">
            <asp:ListItem Value="C">学分</asp:ListItem><asp:ListItem Value="R">等级</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>性别</td><td><asp:DropDownList ID="DDLSexID" runat="server">
            <asp:ListItem Value="2">不限</asp:ListItem><asp:ListItem Value="0">女</asp:ListItem><asp:ListItem Value="1">男</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>上课年级</td><td><asp:CheckBoxList ID="CBLGrade" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><td>周一</td><td><asp:CheckBoxList ID="CBLWeekDay1" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><td>周二</td><td><asp:CheckBoxList ID="CBLWeekDay2" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><td>周三</td><td><asp:CheckBoxList ID="CBLWeekDay3" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><td>周四</td><td><asp:CheckBoxList ID="CBLWeekDay4" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><td>周五</td><td><asp:CheckBoxList ID="CBLWeekDay5" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><td>周六</td><td><asp:CheckBoxList ID="CBLWeekDay6" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><td>周日</td><td><asp:CheckBoxList ID="CBLWeekDay7" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><td>限制要求</td><td><asp:CheckBoxList ID="CBLLimits" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
        <tr><td>备注</td><td><asp:TextBox ID="TxtComment" runat="server" TextMode="MultiLine" /></td></tr>
    </table>
    <p><asp:Button ID="BT_Add" runat="server" Text="添加" OnClick="BT_Add_Click" /></p>
</asp:Content>
