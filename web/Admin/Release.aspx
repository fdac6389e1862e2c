<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.Release" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>课程审核</h2>
    <p><asp:Button ID="BtMenuList" runat="server" Text="课程列表" OnClick="BtMenuList_Click" />
       <asp:Button ID="BtMenuEdit" runat="server" Text="课程明细" OnClick="BtMenuEdit_Click" />
       <asp:Button ID="BtDel" runat="server" Text="删除所选" OnClientClick="document.getElementById('DelBox').style.display='';return false;" /></p>
    <div id="DelBox" style="display:none">确认删除所勾选的课程吗？
        <asp:Button ID="BtMenuDel" runat="server" Text="确认删除" OnClick="BtMenuDel_Click" /></div>
    <p>学期：<asp:DropDownList ID="DDLSchTimeID" runat="server" />
       课程名称：<asp:TextBox ID="TxtSearchUser" runat="server" />
       <asp:Button ID="BtSearch" runat="server" Text="查询" OnClick="BtSearch_Click" /></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="选择">
                    <ItemTemplate><asp:CheckBox ID="CheckSelect" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="SubTitle" HeaderText="课程标题" ReadOnly="true" />
                <asp:BoundField DataField="SubName" HeaderText="课程名称" ReadOnly="true" />
                <asp:BoundField DataField="TeaName" HeaderText="老师" ReadOnly="true" />
                <asp:BoundField DataField="SchTimeName" HeaderText="学期" ReadOnly="true" />
                <asp:BoundField DataField="SJName" HeaderText="学习领域" ReadOnly="true" />
                <asp:BoundField DataField="STYName" HeaderText="课程类型" ReadOnly="true" />
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("StateName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="DDLState" runat="server" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Comment" HeaderText="备注" ReadOnly="true" />
                <asp:CommandField ShowEditButton="true" HeaderText="编辑" EditText="编辑" UpdateText="更新" CancelText="取消" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
