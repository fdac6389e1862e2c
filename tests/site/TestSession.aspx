<%@ Page Language="C#" %>
<%-- Tests only: copied into the served copy of the site by run.sh test, never shipped in web/.
     Tests begin behind the licence check: this sets the admin session to an account the test registered. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Session["Admin25175"] = Request.QueryString["UserID"];
        Response.Write("OK");
    }
</script>
