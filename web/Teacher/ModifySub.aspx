<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.ModifySub" MasterPageFile="~/Teacher/SiteTeaMenu.Master" %>
<asp:Content ContentPlaceHolderID="TeaContentPlace" runat="server">
    <h3>我的课程</h3>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <p><asp:Button ID="BtMenuList" runat="server" Text="刷新" OnClick="BtMenuList_Click" />
           <asp:Button ID="BtMenuDel" runat="server" Text="删除勾选" OnClick="BtMenuDel_Click" /></p>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:CheckBox ID="CheckSelect" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="SubName" HeaderText="课程" ReadOnly="true" />
                <asp:BoundField DataField="SubTitle" HeaderText="选课简述" ReadOnly="true" />
                <asp:BoundField DataField="SchTimeName" HeaderText="学期" ReadOnly="true" />
                <asp:BoundField DataField="SchPlaceName" HeaderText="地点" ReadOnly="true" />
                <asp:BoundField DataField="Period" HeaderText="学时" ReadOnly="true" />
                <asp:BoundField DataField="StuQuantity" HeaderText="限定人数" ReadOnly="true" />
                <asp:BoundField DataField="ApplyQuantity" HeaderText="申请人数" ReadOnly="true" />
                <asp:BoundField DataField="SignTypeName" HeaderText="报名方式" ReadOnly="true" />
                <asp:BoundField DataField="EnrollName" HeaderText="录取方式" ReadOnly="true" />
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("State") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="DDLState" runat="server" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" />
                <asp:HyperLinkField Text="查看/修改" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="ShowSub.aspx?ID={0}" />
                <asp:HyperLinkField Text="申请学生" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="ApplyStu.aspx?ID={0}" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
