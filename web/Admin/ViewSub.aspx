<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.AdminViewSub" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>课程明细</h2>
    <p><a href="Release.aspx">返回课程审核</a></p>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:DetailsView ID="DetailsView1" runat="server" AutoGenerateRows="false">
        <Fields>
            <asp:BoundField DataField="SubTitle" HeaderText="课程标题" />
            <asp:BoundField DataField="SubName" HeaderText="课程名称" />
            <asp:BoundField DataField="TeaName" HeaderText="老师" />
            <asp:BoundField DataField="SchTimeName" HeaderText="学期" />
            <asp:BoundField DataField="SJName" HeaderText="学习领域" />
            <asp:BoundField DataField="STYName" HeaderText="课程类型" />
            <asp:BoundField DataField="StateName" HeaderText="状态" />
            <asp:BoundField DataField="Comment" HeaderText="备注" />
        </Fields>
    </asp:DetailsView>
    <p>审核：<asp:DropDownList ID="DDLState" runat="server" />
       <asp:Button ID="BT_Save" runat="server" Text="保存" OnClick="BT_Save_Click" /></p>
</asp:Content>
