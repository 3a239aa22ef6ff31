// A stand-in for the shop's open platform server, so that the library and its example can run on
// this machine. POST /open/rest answers every method with the deliveries that delivers.json gives
// the access_token, or the platform's error reply for an unknown token, as json or xml; GET and
// POST /echo reply with what they were sent.
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.Extensions.Primitives;

WebApplication app = WebApplication.CreateBuilder(args).Build();

Dictionary<String, List<Dictionary<String, String>>> delivers =
    JsonSerializer.Deserialize<Dictionary<String, List<Dictionary<String, String>>>>(
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "delivers.json")));

app.MapPost("/open/rest", (String access_token, String format) =>
{
    List<Dictionary<String, String>> records = null;
    bool known = access_token != null && delivers.TryGetValue(access_token, out records);

    if (format == "xml")
    {
        XElement reply = known
            ? new XElement("deliver_response", new XElement("delivers",
                records.Select(r => new XElement("deliver", r.Select(kv => new XElement(kv.Key, kv.Value))))))
            : new XElement("code_msg_response", new XElement("code", "27"), new XElement("msg", "Invalid access token"));
        return Results.Text(reply.ToString(SaveOptions.DisableFormatting), "text/xml");
    }

    return known
        ? Results.Json(new { deliver_response = new { delivers = records } })
        : Results.Json(new { code = "27", msg = "Invalid access token" });
});

app.MapMethods("/echo", new[] { "GET", "POST" }, async (HttpRequest request) =>
{
    StringBuilder text = new StringBuilder();
    foreach (KeyValuePair<String, StringValues> kv in request.Query)
    {
        text.AppendLine("query " + kv.Key + " = " + kv.Value);
    }

    if (request.HasFormContentType)
    {
        IFormCollection form = await request.ReadFormAsync();
        foreach (KeyValuePair<String, StringValues> kv in form)
        {
            text.AppendLine("field " + kv.Key + " = " + kv.Value);
        }
        foreach (IFormFile file in form.Files)
        {
            text.AppendLine("file " + file.Name + " " + file.FileName + " " + file.ContentType + " " + file.Length + " bytes");
        }
    }

    return Results.Text(text.ToString());
});

app.Run();
