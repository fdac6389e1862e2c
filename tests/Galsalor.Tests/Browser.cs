using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

// The tests share one site, database and admin session (Fixtures), so they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Galsalor.Tests;

/// <summary>Drives the served pages as a browser does: cookies, GET, and posting the form back.</summary>
public class Browser
{
    /// <summary>
    /// The trailing slash matters: relative paths such as Admin/index.aspx resolve under
    /// BaseAddress only when it ends in a slash.
    /// </summary>
    public static readonly string Site = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8081/";
    readonly HttpClient http;
    public string Url { get; private set; }
    public string Html { get; private set; } = "";
    public HttpStatusCode Status { get; private set; }
    public HttpResponseMessage Response { get; private set; }

    public Browser(bool follow = true)
    {
        // Each Browser has its own cookie jar, so each is a separate session. With follow false, a
        // redirect's own status can be seen.
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = follow })
        { BaseAddress = new Uri(Site), Timeout = TimeSpan.FromMinutes(3) };
    }

    public Browser Get(string path) => Send(new HttpRequestMessage(HttpMethod.Get, path));

    /// <summary>Posts the current form back: its fields as the page holds them, changed by set, with the pressed button or __EVENTTARGET.</summary>
    public Browser Post(string button, Dictionary<string, string> set = null, string eventTarget = null, string eventArgument = "")
    {
        // The page's fields come first, then set overrides them, then the pressed button is added,
        // so set cannot drop the button.
        var fields = FormFields();
        foreach (var kv in set ?? new()) fields[Name(kv.Key)] = kv.Value;
        if (button != null) fields[Name(button)] = Value(button);
        // With no button, the postback is identified by __EVENTTARGET, as __doPostBack does for
        // links and grid commands.
        if (eventTarget != null) { fields["__EVENTTARGET"] = Name(eventTarget); fields["__EVENTARGUMENT"] = eventArgument; }
        var action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
        // The action is HTML-decoded and resolved against the final URL of the last answer.
        var target = new Uri(new Uri(Url), WebUtility.HtmlDecode(action));
        return Send(new HttpRequestMessage(HttpMethod.Post, target) { Content = new FormUrlEncodedContent(fields) });
    }

    /// <summary>Posts the form with a file in the given file input.</summary>
    public Browser PostFile(string button, string fileInput, string fileName, byte[] data, Dictionary<string, string> set = null)
    {
        // FormFields skips file inputs, so the file is added as its own part.
        var fields = FormFields();
        foreach (var kv in set ?? new()) fields[Name(kv.Key)] = kv.Value;
        fields[Name(button)] = Value(button);
        var content = new MultipartFormDataContent();
        foreach (var kv in fields) content.Add(new StringContent(kv.Value), kv.Key);
        content.Add(new ByteArrayContent(data), Name(fileInput), fileName);
        var action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
        return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(Url), WebUtility.HtmlDecode(action))) { Content = content });
    }

    Browser Send(HttpRequestMessage req)
    {
        Response = http.Send(req);
        Status = Response.StatusCode;
        // RequestUri is the URL after any redirects, and the next form's action is resolved
        // against it.
        Url = Response.RequestMessage.RequestUri.ToString();
        Html = Response.Content.ReadAsStringAsync().Result;
        return this;
    }

    /// <summary>The full name of the control whose id or name ends with id (master pages prefix them); a control
    /// without a name attribute (a GridView, a LinkButton) is found by its __doPostBack('name',...) call.</summary>
    public string Name(string id)
    {
        // Hidden ASP.NET fields already carry their full names.
        if (id.StartsWith("__")) return id;
        // Naming containers join ids with "$", so BT_Add matches a name such as x$y$BT_Add but
        // never one such as x$BT_AddMore. The first match wins.
        var m = Regex.Matches(Html, "name=\"([^\"]*)\"").Select(x => WebUtility.HtmlDecode(x.Groups[1].Value))
            .Concat(Regex.Matches(WebUtility.HtmlDecode(Html), @"__doPostBack\('([^']*)'").Select(x => x.Groups[1].Value))
            .FirstOrDefault(n => n == id || n.EndsWith("$" + id));
        return m ?? throw new Exception("no control " + id + " on " + Url + "\n" + Html);
    }

    string Value(string id)
    {
        // A browser posts the pressed button's value attribute. The result is an empty string when
        // there is none.
        var m = Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(Name(id)) + "\"[^>]*>");
        return WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
    }

    /// <summary>The form's fields as a browser would send them (no buttons).</summary>
    public Dictionary<string, string> FormFields()
    {
        var f = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
        {
            string a(string n) => WebUtility.HtmlDecode(Regex.Match(m.Value, n + "=\"([^\"]*)\"").Groups[1].Value);
            var type = a("type").ToLower();
            var name = a("name");
            // Buttons are left out because a browser sends only the pressed one.
            if (name == "" || type is "submit" or "button" or "image" or "file") continue;
            // Unchecked boxes are not sent. A checked box without a value attribute is sent as
            // "on".
            if (type is "checkbox" or "radio") { if (m.Value.Contains("checked")) f[name] = a("value") == "" ? "on" : a("value"); continue; }
            f[name] = a("value");
        }
        foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            var opts = Regex.Matches(m.Groups[2].Value, "<option([^>]*)>");
            // When no option is marked selected, the first one is sent, as browsers do.
            var sel = opts.FirstOrDefault(o => o.Groups[1].Value.Contains("selected")) ?? opts.FirstOrDefault();
            if (sel != null) f[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(Regex.Match(sel.Groups[1].Value, "value=\"([^\"]*)\"").Groups[1].Value);
        }
        foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            f[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
        return f;
    }

    // ------------------------------------------------------------ reading and driving the page

    /// <summary>The page's message (the LabMsg label).</summary>
    public string Msg() =>
        WebUtility.HtmlDecode(Regex.Match(Html, "id=\"[^\"]*LabMsg\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);

    /// <summary>Fails, showing the page's message and the page, when the page does not hold text.</summary>
    public Browser Has(string text)
    {
        // Hidden inputs are stripped so that the view state does not bury the message.
        Assert.True(Html.Contains(text), $"expected [{text}] on {Url}; LabMsg [{Msg()}]\n{Regex.Replace(Html, "<input type=\"hidden\"[^>]*>", "")}");
        return this;
    }

    /// <summary>The value the form holds for the control id.</summary>
    public string Field(string id) => FormFields()[Name(id)];

    /// <summary>The value of the option showing text (or, failing that, one whose text contains it) in the list id.</summary>
    public string Option(string id, string text)
    {
        var list = Regex.Match(Html, "<select[^>]*name=\"" + Regex.Escape(Name(id)) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
        var opts = Regex.Matches(list, "<option[^>]*value=\"([^\"]*)\"[^>]*>([^<]*)</option>")
            .Select(m => (Value: WebUtility.HtmlDecode(m.Groups[1].Value), Text: WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();
        var o = opts.FirstOrDefault(o => o.Text == text);
        // An exact text match is preferred; the default tuple has a null Value, which is why a
        // contains match is tried next.
        if (o.Value == null) o = opts.FirstOrDefault(o => o.Text.Contains(text));
        return o.Value ?? throw new Exception("no option " + text + " in " + id + " on " + Url + ": " + list);
    }

    /// <summary>Ticks the box labelled text of the CheckBoxList id in set, as a browser posts it.</summary>
    public void Tick(Dictionary<string, string> set, string id, string text)
    {
        // A CheckBoxList names each box id$index. The value attribute is optional, and the label
        // must follow the box directly.
        var m = Regex.Match(Html, "name=\"([^\"]*\\$" + id + "\\$\\d+)\"(?: value=\"([^\"]*)\")?[^>]*>\\s*<label[^>]*>" + Regex.Escape(text) + "</label>");
        if (!m.Success) throw new Exception("no box " + text + " in " + id + " on " + Url);
        set[WebUtility.HtmlDecode(m.Groups[1].Value)] = m.Groups[2].Success ? m.Groups[2].Value : "on";
    }

    /// <summary>On a base-data page (list, add panel, list again): adds a row by its name and state Y; the message.</summary>
    public string AddP(string box, string name)
    {
        Post("Button1");
        Post("BT_Add", new() { [box] = name, ["DDLState"] = "Y" });
        // The message is read before Button2 replaces the page.
        var msg = Msg();
        Post("Button2");
        return msg;
    }

    /// <summary>The data rows of GridView1 on this page (decoded), without its header and pager.</summary>
    public List<string> Rows()
    {
        var at = Html.IndexOf("GridView1\"");
        if (at < 0) return new();
        // The pager row holds a nested table, so reading stops there. Header rows have no td and
        // are dropped.
        return Regex.Matches(Html.Substring(at), "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Select(m => WebUtility.HtmlDecode(m.Value))
            .TakeWhile(r => !r.Contains("<table")).Where(r => r.Contains("<td")).ToList();
    }

    /// <summary>The index of the grid row showing text (as a cell or a box's value, else anywhere in the row),
    /// walking the grid's pages from the first until it shows; -1 if none does.</summary>
    public int Row(string text)
    {
        int Find()
        {
            var rows = Rows();
            // Exact cells and box values are tried first, so that a row titled "x" is not confused
            // with a later row named "x改".
            var i = rows.FindIndex(r => r.Contains(">" + text + "<") || r.Contains("value=\"" + text + "\""));
            return i >= 0 ? i : rows.FindIndex(r => r.Contains(text));
        }
        var i = Find();
        // LastPage is read again on each page because the pager's links change as it moves.
        for (int p = 1; i < 0 && p <= LastPage(); p++) // the pager links every page but the current one
            if (Links().Any(l => l.Argument == "Page$" + p)) { Click(null, "Page$" + p); i = Find(); }
        return i;
    }

    /// <summary>
    /// The result is 0 when there is no pager or no numbered link, and then the loop does not run.
    /// </summary>
    int LastPage() => Links().Select(l => l.Argument.StartsWith("Page$") && int.TryParse(l.Argument[5..], out var n) ? n : 0).DefaultIfEmpty().Max();

    /// <summary>The grid row showing text (see Row), decoded.</summary>
    public string RowHtml(string text)
    {
        var i = Row(text);
        // Row leaves the browser on the page where the row was found, so the index is read from
        // that page.
        return i >= 0 ? Rows()[i] : throw new Exception($"no row [{text}] on {Url}; LabMsg [{Msg()}]");
    }

    /// <summary>The full name of the control id (by default the row's CheckSelect box) in the grid row showing text.</summary>
    public string Box(string rowText, string id = "CheckSelect")
    {
        var m = Regex.Match(RowHtml(rowText), "name=\"([^\"]*\\$" + id + ")\"");
        return m.Success ? m.Groups[1].Value : throw new Exception($"no {id} in the row of {rowText} on {Url}");
    }

    /// <summary>The full name of the first text box in the grid row showing text (a bound field's edit box has no id of its own).</summary>
    public string TextBox(string rowText) =>
        Regex.Match(RowHtml(rowText), "<input[^>]*type=\"text\"[^>]*name=\"([^\"]*)\"").Groups[1].Value;

    /// <summary>The postback links (target, argument, text) in html, by default the page.</summary>
    List<(string Target, string Argument, string Text)> Links(string html = null) =>
        Regex.Matches(html ?? WebUtility.HtmlDecode(Html), @"__doPostBack\('([^']*)','([^']*)'\)[^>]*>([^<]*)</a>")
            .Select(m => (m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value)).ToList();

    /// <summary>Clicks, as its __doPostBack does, the link showing link (or posting it as its argument: Edit$0, Page$2)
    /// in the grid row showing rowText, or anywhere on the page when rowText is null; set changes the form's fields.</summary>
    public Browser Click(string rowText, string link, Dictionary<string, string> set = null)
    {
        var l = Links(rowText == null ? null : RowHtml(rowText)).FirstOrDefault(l => l.Text == link || l.Argument == link);
        if (l.Target == null) throw new Exception($"no link {link} in {rowText ?? "the page"} on {Url}");
        // No button is posted, so the page takes the event target.
        return Post(null, set, eventTarget: l.Target, eventArgument: l.Argument);
    }

    /// <summary>Presses an export button: the answer must be an Excel attachment, whose text is then Html.</summary>
    public Browser Download(string button)
    {
        Post(button);
        Assert.Equal("application/ms-excel", Response.Content.Headers.ContentType?.MediaType);
        Assert.Equal("attachment", Response.Content.Headers.ContentDisposition?.DispositionType);
        return this;
    }

    // ------------------------------------------------------------ accounts

    /// <summary>Registers a new administrator account through the register page, then, behind the licence
    /// check, has the tests' own page set the admin session to it.</summary>
    public static Browser Admin(string id = null)
    {
        var b = new Browser();
        // A unique id per call gives each test its own admin account.
        id ??= Unique("adm");
        b.Get("register/Register.aspx");
        b.Post("btnSubmit", new()
        {
            ["TxtCustName"] = "测试学校", ["TxtContacts"] = "张老师", ["TxtQQ"] = "10000", ["TxtTelePhone"] = "13800000000",
            ["TxtEmail"] = "admin@example.com", ["txtt_user"] = id, ["txtt_pass"] = "pass1234", ["txtt_pass2"] = "pass1234",
        });
        b.Get("TestSession.aspx?UserID=" + id);
        // UserID is set only after the session has been switched to it.
        b.UserID = id;
        return b;
    }

    public string UserID { get; set; }

    /// <summary>A name no other test uses, for accounts and names the tests add.</summary>
    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
}
