<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galsalor.AdminLoginOut" %>
