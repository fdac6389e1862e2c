<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.ApplyStu" MasterPageFile="~/Teacher/SiteTeaMenu.Master" %>
<asp:Content ContentPlaceHolderID="TeaContentPlace" runat="server">
    <h3>申请学生</h3>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <p><asp:Button ID="BtMenuList" runat="server" Text="刷新" OnClick="BtMenuList_Click" />
           勾选的申请改为 <asp:DropDownList ID="DDLState" runat="server" />
           <asp:Button ID="BtMenuMan" runat="server" Text="确定" OnClick="BtMenuMan_Click" /></p>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:CheckBox ID="CheckSelect" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="StuName" HeaderText="学生" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="SubName" HeaderText="课程" />
                <asp:BoundField DataField="SchTimeName" HeaderText="学期" />
                <asp:BoundField DataField="StuQuantity" HeaderText="限定人数" />
                <asp:BoundField DataField="ExamDate" HeaderText="考试时间" />
                <asp:BoundField DataField="State" HeaderText="状态" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
