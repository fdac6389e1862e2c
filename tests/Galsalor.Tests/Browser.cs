using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

// The tests share one site and database, as users do one at a time; AutoNewStrID is not safe for
// simultaneous inserts, so the tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Galsalor.Tests;

/// <summary>Drives the served pages as a browser does: cookies, GET, and posting the form back.</summary>
public class Browser
{
    public static readonly string Site = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8081/";
    readonly HttpClient http;
    public string Url { get; private set; }
    public string Html { get; private set; } = "";
    public HttpStatusCode Status { get; private set; }
    public HttpResponseMessage Response { get; private set; }

    public Browser(bool follow = true)
    {
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = follow })
        { BaseAddress = new Uri(Site), Timeout = TimeSpan.FromMinutes(3) };
    }

    public string Get(string path) => Send(new HttpRequestMessage(HttpMethod.Get, path));

    /// <summary>Posts the current form back: its fields as the page holds them, changed by set, with the pressed button or __EVENTTARGET.</summary>
    public string Post(string button, Dictionary<string, string> set = null, string eventTarget = null, string eventArgument = "")
    {
        var fields = FormFields();
        foreach (var kv in set ?? new()) fields[Name(kv.Key)] = kv.Value;
        if (button != null) fields[Name(button)] = Value(button);
        if (eventTarget != null) { fields["__EVENTTARGET"] = Name(eventTarget); fields["__EVENTARGUMENT"] = eventArgument; }
        var action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
        var target = new Uri(new Uri(Url), WebUtility.HtmlDecode(action));
        return Send(new HttpRequestMessage(HttpMethod.Post, target) { Content = new FormUrlEncodedContent(fields) });
    }

    /// <summary>Posts the form with a file in the given file input.</summary>
    public string PostFile(string button, string fileInput, string fileName, byte[] data, Dictionary<string, string> set = null)
    {
        var fields = FormFields();
        foreach (var kv in set ?? new()) fields[Name(kv.Key)] = kv.Value;
        fields[Name(button)] = Value(button);
        var content = new MultipartFormDataContent();
        foreach (var kv in fields) content.Add(new StringContent(kv.Value), kv.Key);
        content.Add(new ByteArrayContent(data), Name(fileInput), fileName);
        var action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
        return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(Url), WebUtility.HtmlDecode(action))) { Content = content });
    }

    string Send(HttpRequestMessage req)
    {
        Response = http.Send(req);
        Status = Response.StatusCode;
        Url = Response.RequestMessage.RequestUri.ToString();
        Html = Response.Content.ReadAsStringAsync().Result;
        return Html;
    }

    /// <summary>The full name of the control whose id or name ends with id (master pages prefix them).</summary>
    public string Name(string id)
    {
        if (id.StartsWith("__")) return id;
        var m = Regex.Matches(Html, "name=\"([^\"]*)\"").Select(x => WebUtility.HtmlDecode(x.Groups[1].Value))
            .FirstOrDefault(n => n == id || n.EndsWith("$" + id));
        return m ?? throw new Exception("no control " + id + " on " + Url + "\n" + Html);
    }

    string Value(string id)
    {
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
            if (name == "" || type is "submit" or "button" or "image" or "file") continue;
            if (type is "checkbox" or "radio") { if (m.Value.Contains("checked")) f[name] = a("value") == "" ? "on" : a("value"); continue; }
            f[name] = a("value");
        }
        foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            var opts = Regex.Matches(m.Groups[2].Value, "<option([^>]*)>");
            var sel = opts.FirstOrDefault(o => o.Groups[1].Value.Contains("selected")) ?? opts.FirstOrDefault();
            if (sel != null) f[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(Regex.Match(sel.Groups[1].Value, "value=\"([^\"]*)\"").Groups[1].Value);
        }
        foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            f[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
        return f;
    }

    /// <summary>Registers a new administrator account through the register page, then, behind the licence
    /// check, has the tests' own page set the admin session to it.</summary>
    public static Browser Admin(string id = null)
    {
        var b = new Browser();
        id ??= Unique("adm");
        b.Get("register/Register.aspx");
        b.Post("btnSubmit", new()
        {
            ["TxtCustName"] = "测试学校", ["TxtContacts"] = "张老师", ["TxtQQ"] = "10000", ["TxtTelePhone"] = "13800000000",
            ["TxtEmail"] = "admin@example.com", ["txtt_user"] = id, ["txtt_pass"] = "pass1234", ["txtt_pass2"] = "pass1234",
        });
        b.Get("TestSession.aspx?UserID=" + id);
        b.UserID = id;
        return b;
    }

    public string UserID { get; set; }

    /// <summary>A name no other test uses, for accounts and names the tests add.</summary>
    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
}
