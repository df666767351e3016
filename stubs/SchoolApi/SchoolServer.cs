// Stands in for the school server: the routes the SchoolUI client calls, over a plain in-memory store.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.StaticFiles;

namespace SchoolApi;

public static class SchoolServer
{
    /// <summary>Starts the stand-in on url (port 0 picks a free port; the app's Urls then give it).</summary>
    public static async Task<WebApplication> StartAsync(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var s = new Store();

        app.MapPost("/api/login", async (HttpRequest r) => s.Login(await Body(r)));
        app.MapGet("/api/app-version/latest", () => Results.Text(s.Seed["app_version"]!.ToJsonString(), "application/json"));
        app.MapGet("/api/{ep}", (HttpRequest r, string ep) => s.List(r, ep, null));
        app.MapGet("/api/{ep}/{sid:int}", (HttpRequest r, string ep, int sid) => s.List(r, ep, sid));
        app.MapPost("/api/{ep}", async (HttpRequest r, string ep) => s.Create(r, ep, await Body(r)));
        app.MapPut("/api/{ep}/{sid:int}/{id:int}", async (HttpRequest r, string ep, int sid, int id) => s.Update(r, ep, sid, id, await Body(r)));
        foreach (var action in new[] { "archive-data", "recover-data", "delete-data" })
            app.MapPut($"/api/{action}/{{sid:int}}/{{id:int}}", async (HttpRequest r, int sid, int id) => s.Flag(r, action, sid, id, await Body(r)));
        app.MapPost("/api/school_emailers/{sid:int}", async (HttpRequest r, int sid) => s.Email(r, sid, await Body(r)));
        app.MapPut("/api/upgrade/{sid:int}", async (HttpRequest r, int sid) => s.Upgrade(r, sid, await Body(r)));
        app.MapPost("/api/chat/{sid:int}", async (HttpRequest r, int sid) => s.Chat(r, sid, await Body(r)));
        // The {model} segment is ignored and no API key is checked, unlike the real
        // generateContent service, which requires a key and answers with the model named in the
        // path. A body that is not JSON still gets a reply here: Body gives null and Reply falls
        // back to the summary pass, where the real service would reject the request.
        app.MapPost("/v1beta/models/{model}:generateContent", async (HttpRequest r) => Ai.Reply(await Body(r)));
        app.MapGet("/media/{**path}", (string path) => s.Media("/media/" + path));
        app.MapFallback(() => Store.Detail("Not found.", 404));

        await app.StartAsync();
        return app;
    }

    /// <summary>The request body as JSON, or null when it is not JSON.</summary>
    static async Task<JsonNode?> Body(HttpRequest r)
    {
        try { return await JsonNode.ParseAsync(r.Body); }
        catch (JsonException) { return null; }
    }
}

/// <summary>
/// Records per endpoint (one id sequence for all), stored under the entity's JSON names and
/// returned through the client's own entity classes, so names and types are what it reads.
/// </summary>
sealed class Store
{
    sealed record Row(string Ep, int? School, JsonObject Data)
    {
        public int Id => (int)Data["id"]!;
    }

    sealed record User(int Id, string Name, string Password, int School, string Key);

    public readonly JsonObject Seed = Load("seed.json");
    readonly JsonObject fields = Load("fields.json");
    readonly List<Row> rows = new();
    readonly List<User> users = new();
    readonly Dictionary<string, byte[]> media = new();
    readonly List<JsonObject> outbox = new();
    readonly Dictionary<(int School, int Employee), int> threads = new();
    int nextId;

    public Store()
    {
        foreach (var (ep, list) in Seed["lookups"]!.AsObject())
            foreach (var row in list!.AsArray()) Add(ep, null, row!.AsObject(), (int)row["id"]!);
        foreach (var (sid, tables) in Seed["schools"]!.AsObject())
            foreach (var (ep, list) in tables!.AsObject())
                foreach (var row in list!.AsArray()) Add(ep, int.Parse(sid), row!.AsObject(), (int)row["id"]!);
        nextId = rows.Max(r => r.Id) + 1;
        foreach (var u in Seed["users"]!.AsArray())
        {
            var user = new User((int)u!["id"]!, (string)u["username"]!, (string)u["password"]!, (int)u["school"]!, Guid.NewGuid().ToString("N"));
            users.Add(user);
            foreach (var m in rows.Where(r => r.Ep == "modules").ToList())
                Add("perms", user.School, new JsonObject
                {
                    ["profile"] = user.Id, ["module"] = m.Id,
                    ["can_view"] = true, ["can_add"] = true, ["can_edit"] = true,
                    ["can_delete"] = true, ["can_archive"] = true, ["can_unarchive"] = true,
                }, nextId++);
        }
    }

    public static IResult Detail(string detail, int status = 200) => Results.Json(new { detail }, statusCode: status);

    public IResult Login(JsonNode? body)
    {
        lock (this)
        {
            var user = users.FirstOrDefault(u => u.Name == (string?)body?["username"] && u.Password == (string?)body?["password"]);
            if (user == null) return Detail("Invalid username or password.", 401);
            var school = rows.FirstOrDefault(r => r.Ep == "school" && r.Id == user.School);
            return Results.Json(new
            {
                username = user.Name, deam = user.Id, school_id = user.School, api_key = user.Key,
                profile_id = user.Id, school_name = (string?)school?.Data["school_name"],
            });
        }
    }

    public IResult List(HttpRequest r, string ep, int? sid)
    {
        lock (this)
        {
            if (Refuse(r, sid, out _) is { } refused) return refused;
            if (Endpoint(ep) is not (string name, JsonObject def) || (def["global"] != null) != (sid == null)) return Detail("Unknown endpoint.", 404);
            var list = new JsonArray(rows.Where(x => x.Ep == name && x.School == sid).Select(Output).ToArray());
            return Results.Text(list.ToJsonString(), "application/json");
        }
    }

    public IResult Create(HttpRequest r, string ep, JsonNode? body)
    {
        lock (this)
        {
            if (Refuse(r, null, out var user) is { } refused) return refused;
            if (Endpoint(ep) is not (string name, JsonObject def) || def["global"] != null) return Detail("Unknown endpoint.", 404);
            if (body is not JsonObject values) return Detail("A JSON object is required.", 400);
            // A "bulk" list gives one row per item; each item's "nested" lists give rows of another endpoint.
            var bulk = (string?)def["bulk"];
            var items = bulk != null && values[bulk] is JsonArray list ? list.ToList() : [null];
            var created = new List<(string Ep, JsonObject Data)>();
            foreach (var item in items)
            {
                var data = new JsonObject();
                var id = nextId + created.Count;
                var error = Apply(r, name, def["defaults"]?.AsObject() ?? new JsonObject(), data, id) ?? Apply(r, name, values, data, id)
                    ?? (item == null ? null : Apply(r, name, item as JsonObject ?? new JsonObject { [bulk!] = item.DeepClone() }, data, id));
                if (error != null) return Detail(error, 400);
                created.Add((name, data));
                foreach (var (key, target) in def["nested"]?.AsObject() ?? new JsonObject())
                    foreach (var child in (item?[key] as JsonArray ?? []).OfType<JsonObject>())
                    {
                        var at = ((string)target!).Split('.');   // "endpoint.field", the field taking the new row's id
                        var row = new JsonObject { [at[1]] = id };
                        Apply(r, at[0], child, row, nextId + created.Count);
                        created.Add((at[0], row));
                    }
            }
            // A new school is its own school; every other record belongs to the caller's school.
            foreach (var (ep2, data) in created) Add(ep2, name == "school" ? nextId : user!.School, data, nextId++);
            return Detail($"{def["entity"]} saved.");
        }
    }

    public IResult Update(HttpRequest r, string ep, int sid, int id, JsonNode? body)
    {
        lock (this)
        {
            if (Refuse(r, sid, out _) is { } refused) return refused;
            if (Endpoint(ep) is not (string name, JsonObject def) || def["global"] != null) return Detail("Unknown endpoint.", 404);
            var row = rows.FirstOrDefault(x => x.Ep == name && x.School == sid && x.Id == id);
            if (row == null) return Detail($"{def["entity"]} not found.", 404);
            if (body is not JsonObject values) return Detail("A JSON object is required.", 400);
            var error = Apply(r, name, values, row.Data, id) ?? Apply(r, name, new JsonObject { ["updated_at"] = DateTime.UtcNow.ToString("o") }, row.Data, id);
            // A login's update carries its profile's permits: each replaces that profile's permit for its module.
            if (error == null && name == "epds" && values["permits"] is JsonArray permits)
                foreach (var permit in permits.OfType<JsonObject>().Select(p => (JsonObject)p.DeepClone()))
                {
                    rows.RemoveAll(x => x.Ep == "perms" && x.School == sid && x.Data["profile"]?.ToString() == permit["profileId"]?.ToString()
                        && x.Data["module"]?.ToString() == permit["moduleId"]?.ToString());
                    Add("perms", sid, permit, nextId++);
                }
            return error != null ? Detail(error, 400) : Detail($"{def["entity"]} updated.");
        }
    }

    /// <summary>archive-data / recover-data flip is_deleted; delete-data removes the row.</summary>
    public IResult Flag(HttpRequest r, string action, int sid, int id, JsonNode? body)
    {
        lock (this)
        {
            if (Refuse(r, sid, out _) is { } refused) return refused;
            var row = rows.FirstOrDefault(x => x.School == sid && x.Id == id);
            if (row == null) return Detail("Record not found.", 404);
            if (body == null) return Detail("The model name is required.", 400);
            var entity = Endpoint(row.Ep)!.Value.Def["entity"];
            if (action == "delete-data")
            {
                rows.Remove(row);
                return Detail($"{entity} deleted.");
            }
            row.Data["is_deleted"] = action == "archive-data" ? "Yes" : "No";
            row.Data["updated_at"] = DateTime.UtcNow.ToString("o");
            return Detail(action == "archive-data" ? $"{entity} archived." : $"{entity} restored.");
        }
    }

    public IResult Email(HttpRequest r, int sid, JsonNode? body)
    {
        lock (this)
        {
            if (Refuse(r, sid, out _) is { } refused) return refused;
            if (body is not JsonObject message) return Detail("A JSON object is required.", 400);
            outbox.Add(message);
            return Detail($"Email queued ({outbox.Count} in the outbox).");
        }
    }

    /// <summary>Replaces the school's plan row with the chosen pricing plan.</summary>
    public IResult Upgrade(HttpRequest r, int sid, JsonNode? body)
    {
        lock (this)
        {
            if (Refuse(r, sid, out _) is { } refused) return refused;
            var price = rows.FirstOrDefault(x => x.Ep == "pricing" && body?["id"] is JsonValue v && v.TryGetValue(out int id) && x.Id == id);
            if (price == null) return Detail("PricingPlan not found.", 404);
            var start = DateTime.Today;
            var cycle = (string?)price.Data["billing_cycle"] ?? "";
            var end = cycle.Contains("year", StringComparison.OrdinalIgnoreCase) ? start.AddYears(1) : start.AddMonths(1);
            rows.RemoveAll(x => x.Ep == "plan" && x.School == sid);
            Add("plan", sid, new JsonObject
            {
                ["subscription_type"] = price.Id,
                ["billing_cycle"] = cycle, ["subscription_price"] = price.Data["price"]?.DeepClone(),
                ["start_date"] = start.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                ["end_date"] = end.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
            }, nextId++);
            return Detail("SchoolSubscriptionPlan updated.");
        }
    }

    /// <summary>Gets or creates the chat thread of (school, employee).</summary>
    public IResult Chat(HttpRequest r, int sid, JsonNode? body)
    {
        lock (this)
        {
            if (Refuse(r, sid, out _) is { } refused) return refused;
            if (body?["employee"] is not JsonValue v || !v.TryGetValue(out int employee)) return Detail("employee is required.", 400);
            if (!threads.TryGetValue((sid, employee), out var id)) threads[(sid, employee)] = id = nextId++;
            return Results.Json(new { id, employee });
        }
    }

    public IResult Media(string path)
    {
        lock (this)
        {
            if (!media.TryGetValue(path, out var bytes)) return Detail("Not found.", 404);
            return Results.File(bytes, new FileExtensionContentTypeProvider().TryGetContentType(path, out var type) ? type : "application/octet-stream");
        }
    }

    /// <summary>401 without a known Api-Key, 403 for another school's sid; null when allowed.</summary>
    IResult? Refuse(HttpRequest r, int? sid, out User? user)
    {
        var header = r.Headers.Authorization.ToString();
        user = users.FirstOrDefault(u => header == "Api-Key " + u.Key);
        if (user == null) return Detail("Invalid or missing API key.", 401);
        return sid != null && sid != user.School ? Detail("You may not access this school.", 403) : null;
    }

    (string Name, JsonObject Def)? Endpoint(string ep)
    {
        var def = fields["endpoints"]![ep]?.AsObject();
        if (def?["alias"] is JsonNode alias) return Endpoint((string)alias!);
        return def == null ? null : (ep, def);
    }

    void Add(string ep, int? sid, JsonObject values, int id)
    {
        var now = DateTime.UtcNow.ToString("o");
        var data = new JsonObject();
        Apply(null, ep, new JsonObject { ["is_deleted"] = "No", ["created_at"] = now, ["updated_at"] = now }, data, id);
        Apply(null, ep, values, data, id);
        data["id"] = id;
        rows.Add(new Row(ep, sid, data));
    }

    /// <summary>
    /// Stores each value under the entity's JSON name (fields.json maps the callers' keys),
    /// converted to the entity's type; base64 uploads are stored as media and the row keeps the path.
    /// </summary>
    string? Apply(HttpRequest? r, string ep, JsonObject values, JsonObject data, int id)
    {
        var def = Endpoint(ep)!.Value.Def;
        var props = Props(EntityType(ep));
        foreach (var (key, given) in values)
        {
            var value = given;
            if (fields["media"]![key] is JsonNode kind && given is JsonValue v && v.TryGetValue(out string? text)
                && text.Length > 0 && !text.StartsWith('/') && !text.StartsWith("http"))
            {
                byte[] bytes;
                try { bytes = Convert.FromBase64String(text); }
                catch (FormatException) { return $"{key} is not base64."; }
                var path = $"/media/{ep}/{id}-{key}{Extension(bytes)}";
                media[path] = bytes;
                value = (string)kind! == "url" && r != null ? $"{r.Scheme}://{r.Host}{path}" : path;
            }
            var name = (string?)(def["keys"]?[key] ?? fields["keys"]![key]) ?? key;
            if (props.TryGetValue(Norm(name), out var p) && p.Name != "id" && TryConvert(value, p.Prop, out var stored))
                data[p.Name] = stored;
        }
        return null;
    }

    /// <summary>The row through its entity class, with the endpoint's "derive" fields computed from the rows as they stand.</summary>
    JsonNode? Output(Row row)
    {
        var type = EntityType(row.Ep);
        var data = (JsonObject)row.Data.DeepClone();
        var props = Props(type);
        foreach (var (field, spec) in Endpoint(row.Ep)!.Value.Def["derive"]?.AsObject() ?? new JsonObject())
            if (props.TryGetValue(Norm(field), out var p) && TryConvert(Eval(row, spec, field), p.Prop, out var value))
                data[p.Name] = value;
        return JsonSerializer.SerializeToNode(JsonSerializer.Deserialize(data, type, ReadOptions), type);
    }

    /// <summary>Evaluates a "derive" spec (fields.json "_about") for field self of row.</summary>
    JsonNode? Eval(Row row, JsonNode? spec, string? self)
    {
        if (spec is JsonValue v && v.TryGetValue(out string? text))
            return !text.Contains('{') ? Path(row, text, self)
                : Regex.Replace(text, @"\{([^}]+)\}", m => Text(Path(row, m.Groups[1].Value, self))).Trim() is { Length: > 0 } t ? t : null;
        if (spec is JsonObject agg)
        {
            // The first key names the aggregate and its endpoint; "by" picks the rows that refer to this one, "where" those with these values.
            var (kind, ep) = agg.Select(kv => (kv.Key, (string)kv.Value!)).First();
            var where = (agg["where"]?.AsObject() ?? []).Select(w => (w.Key, Value: (string?)w.Value))
                .Concat(agg["by"] is JsonNode by ? [((string)by!, row.Id.ToString())] : []);
            var found = rows.Where(x => x.Ep == ep && x.School == row.School && (string?)x.Data["is_deleted"] != "Yes"
                && where.All(w => Texts(Path(x, w.Key, null)).Contains(w.Value, StringComparer.OrdinalIgnoreCase))).ToList();
            var of = found.Select(x => Path(x, (string?)agg["of"] ?? "id", null));
            return kind switch
            {
                "count" => found.Count,
                "sum" => of.Sum(Number),
                _ => string.Join((string?)agg["sep"] ?? ",", of.Select(Text).Where(x => x.Length > 0).Distinct()),
            };
        }
        if (spec is not JsonArray op) return spec?.DeepClone();
        decimal? N(int i) => Number(Eval(row, op[i], self));
        return (string?)op[0] switch
        {
            "+" => N(1) + N(2),
            "-" => N(1) - N(2),
            "%" => N(2) is > 0 and var whole ? Math.Round(N(1) * 100 / whole ?? 0, 2) : null,
            ">" => N(1) > N(2),
            "len" => Texts(Eval(row, op[1], self)).Count,
            "days" => DateTime.TryParse(Text(Eval(row, op[1], self)), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                ? (date.Date - DateTime.Today).Days : null,
            _ => throw new FormatException($"Unknown derive op {op[0]}."),
        };
    }

    /// <summary>"a.b.c": field a of the row (derived unless it is self), then field b of the row whose id a holds, ...;
    /// a list of ids gives each row's value, joined with ",".</summary>
    JsonNode? Path(Row row, string path, string? self)
    {
        var parts = path.Split('.');
        var value = parts[0] != self && Endpoint(row.Ep)!.Value.Def["derive"]?[parts[0]] is JsonNode spec ? Eval(row, spec, parts[0]) : row.Data[parts[0]]?.DeepClone();
        foreach (var part in parts.Skip(1))
        {
            var ids = Texts(value);
            var found = ids.Select(id => rows.FirstOrDefault(x => x.Id.ToString() == id)).Select(x => x == null ? null : Path(x, part, null)).ToList();
            value = value is JsonArray || ids.Count > 1 ? string.Join(",", found.Select(Text).Where(x => x.Length > 0)) : found.FirstOrDefault();
        }
        return value;
    }

    static string Text(JsonNode? value) => value?.ToString() ?? "";

    /// <summary>The items of a list ([1, 2] or "1,2"), or the one value.</summary>
    static List<string> Texts(JsonNode? value) => value is JsonArray list ? list.Select(Text).ToList()
        : Text(value).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

    static decimal? Number(JsonNode? value) =>
        decimal.TryParse(Text(value), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;

    static readonly JsonSerializerOptions ReadOptions = new() { PropertyNameCaseInsensitive = true };
    static readonly NullabilityInfoContext Nullability = new();
    static readonly Dictionary<Type, Dictionary<string, (string Name, PropertyInfo Prop)>> PropCache = new();

    Type EntityType(string ep) => typeof(SchoolUI.Data.Entities.Permit).Assembly
        .GetType("SchoolUI.Data.Entities." + Endpoint(ep)!.Value.Def["entity"], throwOnError: true)!;

    static string Norm(string name) => name.Replace("_", "").ToLowerInvariant();

    static Dictionary<string, (string Name, PropertyInfo Prop)> Props(Type type)
    {
        if (!PropCache.TryGetValue(type, out var props))
            PropCache[type] = props = type.GetProperties()
                .Select(p => (Name: p.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name ?? p.Name, Prop: p))
                .DistinctBy(p => Norm(p.Name)).ToDictionary(p => Norm(p.Name));
        return props;
    }

    /// <summary>Converts a value to what the property reads: numbers and dates sent as text,
    /// bools as "Yes"/"No" strings, lists as "1,2"; a value that still does not fit is dropped.</summary>
    static bool TryConvert(JsonNode? value, PropertyInfo prop, out JsonNode? result)
    {
        var nullable = Nullable.GetUnderlyingType(prop.PropertyType);
        var type = nullable ?? prop.PropertyType;
        result = null;
        if (value == null)
            return nullable != null || (!type.IsValueType && Nullability.Create(prop).WriteState != NullabilityState.NotNull);
        var kind = value.GetValueKind();
        var text = kind == JsonValueKind.String ? value.GetValue<string>() : null;
        if (type == typeof(string))
            result = text ?? kind switch
            {
                JsonValueKind.True => "Yes",
                JsonValueKind.False => "No",
                JsonValueKind.Array => string.Join(",", value.AsArray().Select(x => x?.ToString())),
                _ => value.ToJsonString(),
            };
        else if (type == typeof(DateTime))
            result = text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date.ToString("o") : null;
        else if (type == typeof(bool) && text != null)
            result = text.ToLowerInvariant() is "yes" or "true" or "1";
        else if (text != null && type != typeof(Guid) && decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            result = type == typeof(decimal) || type == typeof(double) ? number : (JsonNode)(long)decimal.Truncate(number);
        else
            result = value.DeepClone();
        if (result == null) return false;
        try { JsonSerializer.Deserialize(result, prop.PropertyType); return true; }
        catch (JsonException) { return false; }
    }

    static string Extension(byte[] b) => b switch
    {
        [0x89, 0x50, ..] => ".png",
        [0xFF, 0xD8, ..] => ".jpg",
        [0x47, 0x49, 0x46, ..] => ".gif",
        [0x25, 0x50, 0x44, 0x46, ..] => ".pdf",
        _ => ".bin",
    };

    static JsonObject Load(string name)
    {
        using var stream = typeof(Store).Assembly.GetManifestResourceStream(name)!;
        return JsonNode.Parse(stream)!.AsObject();
    }
}

/// <summary>
/// Stands in for the AI generateContent call, answering from its input: for the SQL pass a SELECT
/// over the schema table the question names, for the answer pass a summary of the rows given.
/// </summary>
static class Ai
{
    /// <summary>
    /// The real service has a model generate the text and also returns fields such as finishReason
    /// and usageMetadata. This stub returns only candidates[0].content.parts[0].text. It picks the
    /// SQL pass or the summary pass by a fixed rule: whether the system instruction contains
    /// "READ-ONLY SQL generator".
    /// </summary>
    public static IResult Reply(JsonNode? body)
    {
        var system = (string?)body?["systemInstruction"]?["parts"]?[0]?["text"] ?? "";
        var prompt = (string?)body?["contents"]?[0]?["parts"]?[0]?["text"] ?? "";
        var text = system.Contains("READ-ONLY SQL generator") ? Sql(system, prompt) : Summary(prompt);
        var reply = new JsonObject
        {
            ["candidates"] = new JsonArray(new JsonObject
            {
                ["content"] = new JsonObject { ["parts"] = new JsonArray(new JsonObject { ["text"] = text }) },
            }),
        };
        return Results.Text(reply.ToJsonString(), "application/json");
    }

    /// <summary>
    /// Where the real service has a model write the query, this stub only matches table names. It
    /// takes each "Table: x" line of the schema and keeps the longest name whose singular or plural
    /// form appears in the question. For example, "How many students?" with a "Table: students"
    /// line gives SELECT COUNT(*) AS total FROM students. When no table matches, it returns an
    /// empty string.
    /// </summary>
    static string Sql(string schema, string question)
    {
        var q = question.ToLowerInvariant();
        var table = Regex.Matches(schema, @"^Table: (\w+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value)
            .Where(t => Names(t.ToLowerInvariant()).Any(q.Contains))
            .OrderByDescending(t => t.Length).FirstOrDefault();
        if (table == null) return "";
        return q.Contains("how many") ? $"SELECT COUNT(*) AS total FROM {table}" : $"SELECT * FROM {table} LIMIT 50";
    }

    static string[] Names(string table) => table.EndsWith('s') ? [table, table[..^1]] : [table, table + "s"];

    /// <summary>
    /// Where the real service has a model phrase an answer, this stub parses the text between
    /// "Database result (JSON):" and "Rules:" in the prompt as a JSON array. If that fails, it
    /// gives a fixed "too long" reply. Otherwise it reports no rows, a single one-field row's
    /// value, or the count plus the name or title fields of at most the first five rows.
    /// </summary>
    static string Summary(string prompt)
    {
        const string marker = "Database result (JSON):";
        var at = prompt.IndexOf(marker, StringComparison.Ordinal);
        var json = at < 0 ? "" : prompt[(at + marker.Length)..];
        var end = json.IndexOf("Rules:", StringComparison.Ordinal);
        JsonArray? rows = null;
        try { rows = JsonNode.Parse((end < 0 ? json : json[..end]).Trim()) as JsonArray; }
        catch (JsonException) { }
        if (rows == null) return "I found records, but the result was too long to read in full.";
        if (rows.Count == 0) return "No matching records were found.";
        if (rows is [JsonObject { Count: 1 } only]) return $"The answer is {only.First().Value}.";
        var names = rows.Take(5).OfType<JsonObject>()
            .Select(row => string.Join(" ", row.Where(kv => kv.Value != null && Regex.IsMatch(kv.Key, "name|title", RegexOptions.IgnoreCase)).Select(kv => kv.Value!.ToString())))
            .Where(n => n.Length > 0).ToList();
        return $"Found {rows.Count} record(s)" + (names.Count > 0 ? ": " + string.Join("; ", names) + (rows.Count > 5 ? "; ..." : "") : "") + ".";
    }
}
