<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.StudentScore" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>学生成绩</h2>
    <p>学期：<asp:DropDownList ID="DDLSchTimeID" runat="server" />
       年级：<asp:DropDownList ID="DDLGrade" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DDLGrade_SelectedIndexChanged" />
       班级：<asp:DropDownList ID="DDLClass" runat="server" />
       课程：<asp:DropDownList ID="DDLSubName" runat="server" />
       <asp:Button ID="BtMenuList" runat="server" Text="列出成绩" OnClick="BtMenuList_Click" /></p>
    <p>学生姓名：<asp:TextBox ID="TxtSearchUser" runat="server" />
       <asp:Button ID="BtSearch" runat="server" Text="按姓名查询" OnClick="BtSearch_Click" /></p>
    <p><asp:Button ID="BtMenuEdit" runat="server" Text="全部编辑" OnClick="GridView1_AllRowEditMode" />
       <asp:Button ID="BtMenuMan" runat="server" Text="保存所选" OnClick="BtMenuMan_Click" />
       <asp:Button ID="BtExport" runat="server" Text="导出Excel" OnClick="BtExport_Click" Visible="false" /></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="选择">
                    <ItemTemplate><asp:CheckBox ID="CheckSelect" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="StuName" HeaderText="姓名" />
                <asp:BoundField DataField="StuNumber" HeaderText="学号" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="SubName" HeaderText="课程" />
                <asp:BoundField DataField="SchTimeName" HeaderText="学期" />
                <asp:BoundField DataField="ExamDate" HeaderText="考试时间" />
                <asp:BoundField DataField="State" HeaderText="状态" />
                <asp:TemplateField HeaderText="成绩">
                    <ItemTemplate>
                        <asp:TextBox ID="TxtScore" runat="server" MaxLength="20" />
                        <asp:DropDownList ID="DDLScore" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="成绩">
                    <ItemTemplate><asp:Label ID="LabScore" runat="server" Text='<%# Eval("ScoreValue") %>' /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
