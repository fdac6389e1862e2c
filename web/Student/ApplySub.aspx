<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.ApplySub" MasterPageFile="~/Student/StuHall.Master" %>
<asp:Content ContentPlaceHolderID="StuContentPlace" runat="server">
    <h3>申请课程</h3>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <p><asp:Button ID="BtMenuList" runat="server" Text="课程列表" OnClick="BtMenuList_Click" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="ID" HeaderText="编号" />
                <asp:BoundField DataField="SubName" HeaderText="课程" />
                <asp:BoundField DataField="SubTitle" HeaderText="选课简述" />
                <asp:BoundField DataField="TeaName" HeaderText="老师" />
                <asp:BoundField DataField="SchTimeName" HeaderText="学期" />
                <asp:BoundField DataField="Period" HeaderText="学时" />
                <asp:BoundField DataField="StuQuantity" HeaderText="限定人数" />
                <asp:BoundField DataField="ApplyQuantity" HeaderText="申请人数" />
                <asp:TemplateField><ItemTemplate><asp:Button ID="BtSubName" runat="server" Text="查看" OnClick="BtSubName_Click" /></ItemTemplate></asp:TemplateField>
                <asp:HyperLinkField Text="详情" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="ViewSub.aspx?ID={0}" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
    <asp:Panel ID="PanelAdd" runat="server">
        <table>
            <tr><td>编号</td><td><asp:TextBox ID="TxtID" runat="server" ReadOnly="true" /><asp:TextBox ID="TxtSubNameID" runat="server" Visible="false" /></td></tr>
            <tr><td>选课简述</td><td><asp:TextBox ID="TxtSubTitle" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>课程</td><td><asp:TextBox ID="TxtSubName" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>老师</td><td><asp:TextBox ID="TxtTeacher" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>上课学期</td><td><asp:TextBox ID="TxtSchTime" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>上课地点</td><td><asp:TextBox ID="TxtPlace" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>报名开始时间</td><td><asp:TextBox ID="TxtStuApplyS" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>报名结束时间</td><td><asp:TextBox ID="TxtStuApplyE" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>考试时间</td><td><asp:TextBox ID="TxtExamDate" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>报名方式</td><td><asp:DropDownList ID="DDLSignType" runat="server" Enabled="false">
                <asp:ListItem Value="0">网上报名</asp:ListItem><asp:ListItem Value="1">线下报名</asp:ListItem><asp:ListItem Value="2">不限</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><td>课程属性</td><td><asp:TextBox ID="TxtSubProperty" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>开课组/系</td><td><asp:TextBox ID="TxtGroup" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>校区</td><td><asp:TextBox ID="TxtSchArea" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>录取方式</td><td><asp:DropDownList ID="DDLEnroll" runat="server" Enabled="false">
                <asp:ListItem Value="0">按时间</asp:ListItem><asp:ListItem Value="1">老师甄选</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><td>教材</td><td><asp:TextBox ID="TxtTextBook" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>考核方式</td><td><asp:DropDownList ID="DDLEndType" runat="server" Enabled="false">
                <asp:ListItem Value="C">学分</asp:ListItem><asp:ListItem Value="R">等级</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><td>性别</td><td><asp:DropDownList ID="DDLSexID" runat="server" Enabled="false">
                <asp:ListItem Value="2">不限</asp:ListItem><asp:ListItem Value="0">女</asp:ListItem><asp:ListItem Value="1">男</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><td>学时</td><td><asp:TextBox ID="TxtSubPeriod" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>限定人数</td><td><asp:TextBox ID="TxtStuQuantity" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>申请人数</td><td><asp:TextBox ID="TxtApplyQuantity" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>上课年级</td><td><asp:CheckBoxList ID="CBLGrade" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周一</td><td><asp:CheckBoxList ID="CBLWeekDay1" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周二</td><td><asp:CheckBoxList ID="CBLWeekDay2" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周三</td><td><asp:CheckBoxList ID="CBLWeekDay3" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周四</td><td><asp:CheckBoxList ID="CBLWeekDay4" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周五</td><td><asp:CheckBoxList ID="CBLWeekDay5" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周六</td><td><asp:CheckBoxList ID="CBLWeekDay6" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>周日</td><td><asp:CheckBoxList ID="CBLWeekDay7" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>限制要求</td><td><asp:CheckBoxList ID="CBLLimits" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" Enabled="false" /></td></tr>
            <tr><td>备注</td><td><asp:TextBox ID="TxtComment" runat="server" TextMode="MultiLine" ReadOnly="true" /></td></tr>
        </table>
        <p><asp:Button ID="BT_Add" runat="server" Text="申请" OnClick="BT_Add_Click" /></p>
    </asp:Panel>
</asp:Content>
