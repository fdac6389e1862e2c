<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="Galsalor.BS_Upload" MasterPageFile="~/Admin/SiteMenu.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Excel批量导入 <asp:Label ID="LabNavigoNo" runat="server" /></h2>
    <p><asp:Label ID="LabMsg" runat="server" /></p>
    <asp:Panel ID="PanelUpload" runat="server">
        <p>资料类别：<asp:RadioButton ID="Rbt1" runat="server" GroupName="UpType" Text="学生" />
           <asp:RadioButton ID="Rbt2" runat="server" GroupName="UpType" Text="老师" /></p>
        <p>学生表的列：序号、账号、姓名、学号、考号、身份证、性别(男/女)；老师表的列：序号、账号、姓名、密码、身份证。第一行为标题。</p>
        <p>Excel文件(.xls/.xlsx)：<asp:FileUpload ID="FileUploadExcel" runat="server" /></p>
        <p><asp:Button ID="btnUp" runat="server" Text="读取文件" OnClick="btnUp_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="PanelData" runat="server">
        <asp:Panel ID="PanelDdlStu" runat="server">
            <p>校区：<asp:DropDownList ID="DDLSchAreaID_Add" runat="server" />
               课程组：<asp:DropDownList ID="DDLGroupID_Add" runat="server" />
               年级：<asp:DropDownList ID="DDLGradeID_Add" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DDLGradeID_Add_SelectedIndexChanged" />
               班级：<asp:DropDownList ID="DDLClassID_Add" runat="server" /></p>
        </asp:Panel>
        <asp:Panel ID="PanelDdlTea" runat="server">
            <asp:DropDownList ID="DropDownList1" runat="server" />
            <asp:DropDownList ID="DropDownList2" runat="server" />
            <asp:DropDownList ID="DropDownList3" runat="server" />
            <asp:DropDownList ID="DropDownList4" runat="server" />
        </asp:Panel>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="true" />
        <p><asp:Button ID="btnSave" runat="server" Text="保存资料" OnClick="btnSave_Click" /></p>
    </asp:Panel>
</asp:Content>
