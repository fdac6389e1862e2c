<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.BS_Notice" MasterPageFile="~/Admin/SiteMenu.Master" ValidateRequest="false" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>公告</h2>
    <p><asp:Button ID="Button1" runat="server" Text="发布公告" OnClick="Button1_Click" />
       <asp:Button ID="Button2" runat="server" Text="公告列表" OnClick="Button2_Click" />
       <asp:Button ID="BtMenuEdit" runat="server" Text="修改所选" OnClick="BtMenuEdit_Click" />
       <asp:Button ID="BtMenuDel" runat="server" Text="删除所选" OnClick="BtMenuDel_Click" OnClientClick="return confirm('你确认要删除所选公告吗?')" /></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="选择">
                    <ItemTemplate><asp:CheckBox ID="CheckSelect" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="标题">
                    <ItemTemplate><asp:HyperLink ID="HyperLink1" runat="server" Text='<%# Eval("NoTitle") %>' /></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtNoTitle" runat="server" Text='<%# Bind("NoTitle") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="UserID" HeaderText="发布人" ReadOnly="true" />
                <asp:BoundField DataField="NoDate" HeaderText="发布时间" ReadOnly="true" DataFormatString="{0:yyyy-MM-dd HH:mm:ss}" />
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("State") %></ItemTemplate>
                    <EditItemTemplate>
                        <asp:DropDownList ID="DDLState" runat="server" SelectedValue='<%# Bind("State") %>'>
                            <asp:ListItem Value="Y">Y</asp:ListItem>
                            <asp:ListItem Value="N">N</asp:ListItem>
                        </asp:DropDownList>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="true" ButtonType="Link" DeleteText="删除" HeaderText="删除" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
    <asp:Panel ID="PanelAdd" runat="server">
        <p>标题：<input type="text" id="TxtNoTitle" runat="server" /></p>
        <p>状态：<asp:DropDownList ID="DDLState" runat="server">
            <asp:ListItem Value="">请选择</asp:ListItem>
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p>内容：<br /><textarea id="TxtEditor" runat="server" rows="12" cols="80"></textarea></p>
        <p><asp:Button ID="BT_Add" runat="server" Text="发布" OnClick="BT_Add_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="PanelEdit" runat="server">
        <asp:TextBox ID="TxtID_Edit" runat="server" style="display:none" />
        <p>标题：<asp:TextBox ID="TxtNoTitle_Edit" runat="server" /></p>
        <p>状态：<asp:DropDownList ID="DDLState_Edit" runat="server">
            <asp:ListItem Value="">请选择</asp:ListItem>
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p>内容：<br /><textarea id="TxtEditorEdit" runat="server" rows="12" cols="80"></textarea></p>
        <p><asp:Button ID="BT_Edit" runat="server" Text="保存" OnClick="BT_Edit_Click" /></p>
    </asp:Panel>
</asp:Content>
