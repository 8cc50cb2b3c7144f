/*
 * Stand-in for the TechScanner API server, which can't be had here: it answers every route of
 * BELRAVIO.PCL's IRestApi from catalogue.json, and serves the files that the references name at
 * addresses built from the request's own host. Start it with --urls http://127.0.0.1:PORT.
 */
using System.Text;
using System.Text.Json.Nodes;

// Reads catalogue.json once at start and serves every route from that in-memory copy, so edits to
// the file take effect only after a restart. The reference and notice routes localize stored text
// on each request. Documents are not stored: the notice route returns a one-page PDF built by Pdf
// from the notice's title, base64-encoded as text. The /files route answers only names that some
// reference lists, choosing by extension among a generated PDF, a fixed embedded PNG, a small HTML
// page or placeholder bytes.
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalogue.json")));
var references = data["References"].AsArray();
var vehicles = data["Vehicles"].AsArray();

// A text held in several languages is an object keyed by language; French when the asked one is missing.
JsonNode Localize(JsonNode node, string lang)
{
    if (node is JsonObject texts && texts.ContainsKey("fr"))
        return JsonValue.Create((string)(texts[lang] ?? texts["fr"]));
    if (node is JsonObject obj)
        return new JsonObject(obj.Select(p => KeyValuePair.Create(p.Key, p.Value == null ? null : Localize(p.Value, lang))));
    if (node is JsonArray array)
        return new JsonArray(array.Select(x => x == null ? null : Localize(x, lang)).ToArray());
    return node.DeepClone();
}

JsonNode FindReference(string code) => references.FirstOrDefault(r => (string)r["Code"] == code);
IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");
IResult JsonDate(string date) => Results.Text("\"" + date + "\"", "application/json");
bool Has(JsonNode list, string value) => list.AsArray().Any(x => (string)x == value);

app.MapGet("/references/{lang}", (string lang) => Json(new JsonArray(references.Select(r => JsonValue.Create((string)r["Code"])).ToArray())));

app.MapGet("/references/updated/{lang}", (string lang) => JsonDate((string)data["Updated"]));

app.MapGet("/reference/{lang}/{code}", (HttpRequest request, string lang, string code) =>
{
    var reference = FindReference(code);
    if (reference == null)
        return Results.NotFound();
    var files = "http://" + request.Host + "/files/";
    var result = (JsonObject)Localize(reference, lang);
    result.Remove("Ktypes");
    result.Remove("Documents");
    result.Remove("Pictures");
    result["DocumentList"] = new JsonArray(reference["Documents"].AsArray().Select(d => (JsonNode)new JsonObject
    {
        ["Name"] = (string)d["File"],
        ["Mime"] = (string)d["Mime"],
        ["Path"] = (string)d["Mime"] == "3d" ? request.Host + "/files/" + d["File"] : files + d["File"]
    }).ToArray());
    result["PictureList"] = new JsonArray(reference["Pictures"].AsArray().Select(p => JsonValue.Create(files + p)).ToArray());
    return Json(result);
});

app.MapGet("/reference/updated/{lang}/{code}", (string lang, string code) =>
    FindReference(code) is JsonNode reference ? JsonDate((string)reference["Updated"]) : Results.NotFound());

app.MapGet("/reference/ktypes/{code}", (string code) =>
{
    var reference = FindReference(code);
    if (reference == null)
        return Results.NotFound();
    return Json(new JsonArray(vehicles.Where(v => Has(reference["Ktypes"], (string)v["KType"])).Select(v => v.DeepClone()).ToArray()));
});

app.MapGet("/notices/{lang}/{code}/{ktype}", (string lang, string code, string ktype) =>
    Json(new JsonArray(data["Notices"].AsArray()
        .Where(n => Has(n["References"], code) && Has(n["Ktypes"], ktype))
        .Select(n => (JsonNode)new JsonObject
        {
            ["ItemMpId"] = (int)n["ItemMpId"],
            ["ItemMp"] = Localize(n["ItemMp"], lang),
            ["Manuals"] = Localize(n["Manuals"], lang)
        }).ToArray())));

app.MapGet("/notice/{lang}/{ktype}/{manualId}", (string lang, string ktype, int manualId) =>
{
    var notice = data["Notices"].AsArray().FirstOrDefault(n => Has(n["Ktypes"], ktype) && n["Manuals"].AsArray().Any(m => (int)m["ManualId"] == manualId));
    if (notice == null)
        return Results.NotFound();
    var manual = notice["Manuals"].AsArray().First(m => (int)m["ManualId"] == manualId);
    var title = Localize(notice["ItemMp"], lang) + " - " + Localize(manual["QualCol"], lang) + " (KType " + ktype + ")";
    return Results.Text(Convert.ToBase64String(Pdf(title)), "text/plain");
});

app.MapGet("/ktype/references/{lang}/{type}/{id}", (string lang, string type, string id) =>
{
    var fitted = data["Registrations"][type]?[id.ToUpperInvariant()]?.AsArray();
    var found = fitted == null ? new List<JsonNode>() : references.Where(r => r["Ktypes"].AsArray().Any(k => Has(fitted, (string)k))).ToList();
    var families = new JsonArray();
    foreach (var family in data["Families"].AsArray())
    {
        var products = new JsonArray();
        foreach (var productCode in family["Products"].AsArray().Select(p => (string)p))
        {
            var fitting = found.Where(r => (string)r["Product"]["Code"] == productCode).ToList();
            if (fitting.Count > 0)
                products.Add(new JsonObject
                {
                    ["ProductCode"] = productCode,
                    ["ProductDesc"] = Localize(fitting[0]["Product"]["Description"], lang),
                    ["References"] = new JsonArray(fitting.Select(r => JsonValue.Create((string)r["Code"])).ToArray())
                });
        }
        if (products.Count > 0)
            families.Add(new JsonObject { ["FamilyCode"] = (string)family["FamilyCode"], ["FamilyDesc"] = Localize(family["FamilyDesc"], lang), ["Products"] = products });
    }
    return Json(families);
});

app.MapGet("/references/redirections/", () => Json(data["Redirections"].DeepClone()));

app.MapGet("/redirections/lastupdate/", () => JsonDate((string)data["RedirectionsUpdated"]));

app.MapGet("/files/{name}", (string name) =>
{
    var named = references.Any(r => Has(r["Pictures"], name) || r["Documents"].AsArray().Any(d => (string)d["File"] == name));
    if (!named)
        return Results.NotFound();
    return Path.GetExtension(name) switch
    {
        ".pdf" => Results.Bytes(Pdf(name), "application/pdf"),
        ".png" => Results.Bytes(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEANl9ngAAAAABJRU5ErkJggg=="), "image/png"),
        ".html" => Results.Text("<html><body>" + name + "</body></html>", "text/html"),
        _ => Results.Bytes(Encoding.ASCII.GetBytes("placeholder " + name), "application/octet-stream")
    };
});

app.Run();

// A one-page PDF that shows the given line of text.
static byte[] Pdf(string text)
{
    var content = "BT /F1 14 Tf 40 780 Td (" + text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj ET";
    var objects = new[]
    {
        "<< /Type /Catalog /Pages 2 0 R >>",
        "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
        "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
        "<< /Length " + Encoding.Latin1.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
    };
    var pdf = new StringBuilder("%PDF-1.4\n");
    var offsets = new List<int>();
    for (var i = 0; i < objects.Length; i++)
    {
        offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
        pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
    }
    var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
    pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
    foreach (var offset in offsets)
        pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
    pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
    return Encoding.Latin1.GetBytes(pdf.ToString());
}
