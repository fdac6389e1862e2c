<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.BS_Teacher" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>班主任</h2>
    <p><asp:Button ID="BtMenuList" runat="server" Text="班主任列表" OnClick="BtMenuList_Click" />
       <asp:Button ID="BtMenuAdd" runat="server" Text="添加班主任" OnClick="BtMenuAdd_Click" /></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelAdd" runat="server">
        <p>老师姓名：<asp:TextBox ID="TxtSearch" runat="server" />
           <asp:Button ID="BT_FindTea" runat="server" Text="查找老师" OnClick="BT_FindTea_Click" /></p>
        <p>老师：<asp:DropDownList ID="DDLTeaName_Add" runat="server" /></p>
        <p>年级：<asp:DropDownList ID="DDLGradeName_Add" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DDLGradeID_Add_SelectedIndexChanged" /></p>
        <p>班级：<asp:DropDownList ID="DDLClassName_Add" runat="server" /></p>
        <p>状态：<asp:DropDownList ID="DDLState_Add" runat="server">
            <asp:ListItem Value="">请选择</asp:ListItem>
            <asp:ListItem Value="Y">Y</asp:ListItem>
            <asp:ListItem Value="N">N</asp:ListItem>
        </asp:DropDownList></p>
        <p>备注：<asp:TextBox ID="TxtComment_Add" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="BT_Add" runat="server" Text="添加" OnClick="BT_Add_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="PanelData" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit"
            OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="ID" HeaderText="编号" ReadOnly="true" />
                <asp:TemplateField HeaderText="老师">
                    <ItemTemplate><asp:Label ID="LabTeaName" runat="server" Text='<%# Eval("TeaName") %>' /></ItemTemplate>
                    <EditItemTemplate>
                        <asp:Label ID="LabTID" runat="server" Text='<%# Eval("TID") %>' Visible="false" />
                        <asp:Label ID="LabTeaName" runat="server" Text='<%# Eval("TeaName") %>' />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="年级">
                    <ItemTemplate><%# Eval("GradeName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="DDLGradeName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DDLGradeName_SelectedIndexChanged" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="班级">
                    <ItemTemplate><%# Eval("ClassName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="DDLClassName" runat="server" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("State") %></ItemTemplate>
                    <EditItemTemplate>
                        <asp:DropDownList ID="DDLState" runat="server" SelectedValue='<%# Bind("State") %>'>
                            <asp:ListItem Value="Y">Y</asp:ListItem>
                            <asp:ListItem Value="N">N</asp:ListItem>
                        </asp:DropDownList>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("ShortComment") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="TxtComment" runat="server" Text='<%# Bind("Comment") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="true" HeaderText="编辑" EditText="编辑" UpdateText="更新" CancelText="取消" />
                <asp:CommandField ShowDeleteButton="true" ButtonType="Link" HeaderText="删除" DeleteText="删除" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
