<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.ScoreStu" MasterPageFile="~/Teacher/SiteTeaMenu.Master" %>
<asp:Content ContentPlaceHolderID="TeaContentPlace" runat="server">
    <h3>学生成绩</h3>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <p>班级 <asp:DropDownList ID="DDLClass" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DDLClass_SelectedIndexChanged">
                <asp:ListItem Value="AllClass">全部班级</asp:ListItem>
            </asp:DropDownList>
           <asp:Button ID="BtMenuList" runat="server" Text="刷新" OnClick="BtMenuList_Click" />
           <asp:Button ID="Button1" runat="server" Text="编辑成绩" OnClick="GridView1_AllRowEditMode" />
           <asp:Button ID="BtMenuMan" runat="server" Text="保存勾选" OnClick="BtMenuMan_Click" />
           <asp:Button ID="BtExport" runat="server" Text="导出Excel" OnClick="BtExport_Click" /></p>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:CheckBox ID="CheckSelect" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="StuName" HeaderText="学生" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="SubName" HeaderText="课程" />
                <asp:BoundField DataField="SchTimeName" HeaderText="学期" />
                <asp:BoundField DataField="ExamDate" HeaderText="考试时间" />
                <asp:BoundField DataField="State" HeaderText="状态" />
                <asp:TemplateField HeaderText="成绩">
                    <ItemTemplate><asp:TextBox ID="TxtScore" runat="server" MaxLength="3" /><asp:DropDownList ID="DDLScore" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="成绩">
                    <ItemTemplate><asp:Label ID="LabScore" runat="server" Text='<%# Eval("ScoreValue") %>' /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
