<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.SubHistory" MasterPageFile="~/Student/StuHall.Master" %>
<asp:Content ContentPlaceHolderID="StuContentPlace" runat="server">
    <h3>我的申请</h3>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelData" runat="server">
        <p><asp:Button ID="BtMenuList" runat="server" Text="刷新" OnClick="BtMenuList_Click" /></p>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="SubName" HeaderText="课程" />
                <asp:BoundField DataField="TeaName" HeaderText="老师" />
                <asp:BoundField DataField="SchTimeName" HeaderText="学期" />
                <asp:BoundField DataField="Period" HeaderText="学时" />
                <asp:TemplateField HeaderText="申请/限定人数"><ItemTemplate><%# Eval("ApplyQuantity") %>/<%# Eval("StuQuantity") %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="RegTime" HeaderText="申请时间" />
                <asp:BoundField DataField="StuState" HeaderText="申请状态" />
                <asp:BoundField DataField="TeaState" HeaderText="课程状态" />
                <asp:CommandField ShowDeleteButton="true" ButtonType="Link" DeleteText="取消申请" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
