<%@ Control Language="C#" AutoEventWireup="true" Inherits="Galsalor.register.RHead" %>
<div><h1>25175选课系统</h1></div>
