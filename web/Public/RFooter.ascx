<%@ Control Language="C#" AutoEventWireup="true" Inherits="Galsalor.register.RFooter" %>
<div><a href="../Admin/AdminLogin.aspx">返回管理登录</a> | Powered by talnorex.example</div>
