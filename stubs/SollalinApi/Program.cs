// Stand-in for the Sollalin backend and its virtual agent: a stand-in, not the real service.
// A small local server (127.0.0.1 only) that answers the app's backend contract from the data in
// SollalinApi.data.json (beside the assembly) and keeps what is created or registered in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SollalinApi
{
    public class User
    {
        public string city { get; set; }
        public string country { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string name { get; set; }
        public string preferred_language { get; set; }
        public string sys_id { get; set; }
        public string user_name { get; set; }
        public string avatar { get; set; }
    }

    public class Ticket
    {
        public string number { get; set; }
        public string state { get; set; }
        public string opened_at { get; set; }
        public string closed_at { get; set; }
        public string short_description { get; set; }
        public string description { get; set; }
        public string close_notes { get; set; }
        public string custom_number_description { get; set; }
        public string[] comments { get; set; }
    }

    public class ConfigInput
    {
        public string name { get; set; }
        public string display_name { get; set; }
        public string default_value { get; set; }
        public string placeholder { get; set; }
        public string[] values { get; set; }
        public bool mandatory { get; set; }
    }

    public class TicketType
    {
        public string config_id { get; set; }
        public string config_name { get; set; }
        public string config_description { get; set; }
        public string config_type { get; set; }
        public string config_api { get; set; }
        public string config_message { get; set; }
        public List<ConfigInput> config_input { get; set; }
    }

    public class ContactModel
    {
        public string name { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string phoneNumber { get; set; }
        public string description { get; set; }
    }

    public class CloudUser
    {
        public string email { get; set; }
        public string device_id { get; set; }
        public string device_type { get; set; }
    }

    public class AgentIntent
    {
        public string intent { get; set; }
        public string[] keywords { get; set; }
        public Dictionary<string, string[]> answers { get; set; }
    }

    public class AgentData
    {
        public string profile_picture { get; set; }
        public Dictionary<string, string> welcome { get; set; }
        public Dictionary<string, string> fallback { get; set; }
        public List<AgentIntent> intents { get; set; } = new();
    }

    public class VirtualAgentModel
    {
        public string session_id { get; set; }
        public AgentInput input { get; set; }
        public string channel { get; set; }
        public string language { get; set; }
        public AgentCustomer customer { get; set; }
    }

    public class AgentInput { public string type { get; set; } public string text { get; set; } }

    public class AgentCustomer
    {
        public string id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string username { get; set; }
    }

    /// <summary>The data file's shape.</summary>
    public class Data
    {
        public string dates_relative_to { get; set; }
        public List<User> users { get; set; } = new();
        public Dictionary<string, List<Ticket>> tickets { get; set; } = new();
        public List<TicketType> ticket_types { get; set; } = new();
        public List<ContactModel> contacts { get; set; } = new();
        public ContactModel default_contact { get; set; }
        public Dictionary<string, string> help_desk { get; set; } = new();
        public AgentData virtual_agent { get; set; } = new();
    }

    public static class Server
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        public const string DataFileName = "SollalinApi.data.json";
        const string NewDateFormat = "yyyy-MM-dd HH:mm:ss";
        static readonly string[] DateFormats = { "dd/MM/yyyy HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };

        public static void Main(string[] args) => Build(args).Run();

        /// <summary>
        /// Builds the server. Options: --urls (default http://127.0.0.1:5080; every address is bound
        /// to 127.0.0.1, port 0 picks a free port, read app.Urls after StartAsync) and --data (path of
        /// the data file, default SollalinApi.data.json beside the assembly; it is only read).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(Server).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            var urls = (builder.Configuration["urls"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (urls.Length == 0) urls = new[] { DefaultUrl };
            builder.WebHost.UseUrls(urls.Select(Loopback).ToArray());
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => Configure(o.SerializerOptions));

            var json = Configure(new JsonSerializerOptions());
            var dataPath = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, DataFileName);
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataPath), json);
            Prepare(data);

            var app = builder.Build();
            var gate = new object();
            var agentToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            var cloudUsers = new ConcurrentDictionary<string, CloudUser>();
            var turns = new ConcurrentDictionary<string, int>();

            User FindUser(string sysId) => data.users.FirstOrDefault(u => u.sys_id == sysId);

            app.MapGet("/user", (HttpRequest req, string email) =>
            {
                var auth = req.Headers.Authorization.ToString();
                if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || auth.Substring(7).Trim().Length == 0)
                    return Results.Unauthorized();
                var user = data.users.FirstOrDefault(u => string.Equals(u.email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
                return user == null ? Results.NotFound() : Results.Ok(user);
            });

            app.MapGet("/tickets", (string user, string offset, string limit, string months) =>
            {
                if (!TryInt(offset, out var skip) || !TryInt(limit, out var take) || !TryInt(months, out var monthCount))
                    return Results.BadRequest("offset, limit and months must be whole numbers");
                List<Ticket> own;
                lock (gate)
                    own = data.tickets.TryGetValue(user ?? "", out var kept) ? kept.ToList() : new List<Ticket>();
                var since = monthCount > 0 ? DateTime.Now.AddMonths(-monthCount) : DateTime.MinValue;
                // Newest first; of two opened in the same second, the one created later.
                var list = own.Select((t, i) => (t, i, opened: ParseDate(t.opened_at))).Where(x => x.opened >= since)
                              .OrderByDescending(x => x.opened).ThenByDescending(x => x.i).Select(x => x.t).Skip(Math.Max(skip, 0));
                if (take > 0) list = list.Take(take);
                return Results.Ok(new { result = list.ToList() });
            });

            app.MapGet("/ticket-types", () => Results.Ok(data.ticket_types));

            // POST {config_api}?user=&config_id= (config_api of a REQ category, e.g. "tickets"), body = the form.
            async Task<IResult> CreateTicket(HttpRequest req, string api, string user, string config_id)
            {
                var type = data.ticket_types.FirstOrDefault(t => t.config_id == config_id);
                if (type == null || type.config_type != "REQ" || !string.Equals(type.config_api?.Trim().Trim('/'), api, StringComparison.OrdinalIgnoreCase))
                    return Results.NotFound("no such request category here");
                var owner = FindUser(user);
                if (owner == null) return Results.NotFound("unknown user");

                var body = await new StreamReader(req.Body).ReadToEndAsync();
                var form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                try
                {
                    using var doc = JsonDocument.Parse(body);
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) return Results.BadRequest("the form must be a JSON object");
                    foreach (var p in doc.RootElement.EnumerateObject())
                        form[p.Name] = p.Value.ValueKind switch
                        {
                            JsonValueKind.String => p.Value.GetString(),
                            JsonValueKind.Null => null,
                            _ => p.Value.GetRawText(),
                        };
                }
                catch (JsonException) { return Results.BadRequest("the form is not JSON"); }

                var missing = type.config_input.Where(i => i.mandatory && string.IsNullOrWhiteSpace(form.GetValueOrDefault(i.name)))
                                               .Select(i => i.name).ToList();
                if (missing.Count > 0) return Results.BadRequest("missing mandatory fields: " + string.Join(", ", missing));

                var shortDescription = form.GetValueOrDefault("short_description");
                if (string.IsNullOrWhiteSpace(shortDescription)) shortDescription = type.config_name;
                var lines = new List<string>();
                foreach (var (key, value) in form)
                {
                    if (key.Equals("short_description", StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(value)) continue;
                    var label = type.config_input.FirstOrDefault(i => string.Equals(i.name, key, StringComparison.OrdinalIgnoreCase))?.display_name;
                    lines.Add((string.IsNullOrEmpty(label) ? key : label) + ": " + value.Trim());
                }

                Ticket ticket;
                lock (gate)
                {
                    var highest = data.tickets.Values.SelectMany(l => l).Select(t => t.number ?? "")
                        .Where(n => n.StartsWith("REQ")).Select(n => long.TryParse(n.Substring(3), out var v) ? v : 0)
                        .DefaultIfEmpty(0).Max();
                    var number = "REQ" + (highest + 1).ToString("D7", CultureInfo.InvariantCulture);
                    ticket = new Ticket
                    {
                        number = number,
                        state = "Open",
                        opened_at = DateTime.Now.ToString(NewDateFormat, CultureInfo.InvariantCulture),
                        short_description = shortDescription.Trim(),
                        description = string.Join("\n", lines),
                        close_notes = "",
                        custom_number_description = number + " - " + type.config_name,
                        comments = Array.Empty<string>(),
                    };
                    if (!data.tickets.TryGetValue(owner.sys_id, out var own)) data.tickets[owner.sys_id] = own = new List<Ticket>();
                    own.Add(ticket);
                }
                return Results.Ok(ticket);
            }
            foreach (var api in data.ticket_types.Where(t => t.config_type == "REQ" && !string.IsNullOrWhiteSpace(t.config_api))
                                                 .Select(t => t.config_api.Trim().Trim('/')).Distinct(StringComparer.OrdinalIgnoreCase))
                app.MapPost("/" + api, (HttpRequest req, string user, string config_id) => CreateTicket(req, api, user, config_id));

            app.MapGet("/contact", (string country) =>
                Results.Ok(data.contacts.FirstOrDefault(c => !string.IsNullOrWhiteSpace(country) &&
                    string.Equals(c.country, country.Trim(), StringComparison.OrdinalIgnoreCase)) ?? data.default_contact));

            app.MapGet("/help-desk", (HttpRequest req) =>
                Results.Ok(new { help = Pick(data.help_desk, req.Headers.AcceptLanguage.ToString()) }));

            app.MapPost("/cloud-user", async (HttpRequest req) =>
            {
                CloudUser cloudUser;  // read whatever the Content-Type says
                try { cloudUser = await JsonSerializer.DeserializeAsync<CloudUser>(req.Body, json); }
                catch (JsonException) { return Results.BadRequest("the body is not a CloudUser"); }
                if (cloudUser == null || string.IsNullOrWhiteSpace(cloudUser.device_id)) return Results.BadRequest("device_id is required");
                cloudUsers[cloudUser.device_id] = cloudUser;
                return Results.Ok(cloudUser);
            });

            app.MapDelete("/cloud-user", (string device_id) =>
                !string.IsNullOrWhiteSpace(device_id) && cloudUsers.TryRemove(device_id, out _) ? Results.NoContent() : Results.NotFound());

            app.MapGet("/virtual-agent", (HttpRequest req) => Results.Ok(new
            {
                Url = $"{req.Scheme}://{req.Host}{req.PathBase}/agent/message",
                Token = agentToken,
                ProfilePicture = data.virtual_agent.profile_picture ?? "",
            }));

            app.MapPost("/agent/message", async (HttpRequest req) =>
            {
                var bearer = req.Headers.Authorization.ToString();
                if (!bearer.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || bearer.Substring(7).Trim() != agentToken)
                    return Results.Unauthorized();
                VirtualAgentModel message;
                try { message = await JsonSerializer.DeserializeAsync<VirtualAgentModel>(req.Body, json); }
                catch (JsonException) { return Results.BadRequest("the body is not a VirtualAgentModel"); }
                if (message == null) return Results.BadRequest("the body is not a VirtualAgentModel");

                var agent = data.virtual_agent;
                var language = message.language ?? "";
                var text = message.input?.text?.Trim() ?? "";
                var answers = new List<string>();
                var matched = new List<(string intent, double confidence)>();
                if (text.Length == 0)
                {
                    var name = message.customer?.name?.Trim() ?? "";
                    var welcome = Pick(agent.welcome, language);
                    answers.Add(name.Length > 0 ? welcome.Replace("{name}", name) : welcome.Replace(", {name}", "").Replace(" {name}", "").Replace("{name}", ""));
                }
                else
                {
                    var words = Normalize(text);
                    var wordCount = Math.Max(1, words.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length);
                    foreach (var intent in agent.intents)
                    {
                        var score = intent.keywords.Count(k => words.Contains(" " + Normalize(k).Trim() + " "));
                        if (score > 0) matched.Add((intent.intent, Math.Min(1.0, (double)score / wordCount)));
                    }
                    matched = matched.OrderByDescending(m => m.confidence).ToList();
                    if (matched.Count > 0)
                        answers.AddRange(Pick(agent.intents.First(i => i.intent == matched[0].intent).answers, language) ?? Array.Empty<string>());
                    if (answers.Count == 0)
                        answers.Add(Pick(agent.fallback, language));
                }

                var turn = turns.AddOrUpdate(message.session_id ?? "", 1, (_, n) => n + 1);
                return Results.Ok(new
                {
                    output = new
                    {
                        generic = answers.Select(a => new { response_type = "text", text = a }).ToList(),
                        intents = matched.Select(m => new { intent = m.intent, confidence = m.confidence.ToString("0.00", CultureInfo.InvariantCulture) }).ToList(),
                    },
                    context = new { skills = new { }, global = new { system = new { turn_count = turn } } },
                });
            });

            return app;
        }

        static JsonSerializerOptions Configure(JsonSerializerOptions o)
        {
            o.PropertyNamingPolicy = null;
            o.PropertyNameCaseInsensitive = true;
            o.AllowTrailingCommas = true;
            o.ReadCommentHandling = JsonCommentHandling.Skip;
            o.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            o.Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            return o;
        }

        /// <summary>
        /// Fills gaps the app would trip on (a field's values must be an array) and moves the seed
        /// tickets' dates forward so they keep the age they had on dates_relative_to: the data
        /// stays "recent" for the months filter whatever today is. Each date keeps its format.
        /// </summary>
        static void Prepare(Data data)
        {
            foreach (var type in data.ticket_types)
            {
                type.config_input ??= new List<ConfigInput>();
                foreach (var input in type.config_input) input.values ??= Array.Empty<string>();
            }
            data.default_contact ??= new ContactModel();
            data.virtual_agent.welcome ??= new() { ["en"] = "Hello, {name}!" };
            data.virtual_agent.fallback ??= new() { ["en"] = "Sorry, I did not understand." };
            foreach (var intent in data.virtual_agent.intents)
            {
                intent.keywords ??= Array.Empty<string>();
                intent.answers ??= new();
            }
            if (!DateTime.TryParseExact(data.dates_relative_to, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var reference))
                return;
            var shift = DateTime.Today - reference.Date;
            string Move(string value)
            {
                foreach (var format in DateFormats)
                    if (DateTime.TryParseExact(value?.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                        return (d + shift).ToString(format, CultureInfo.InvariantCulture);
                return value;
            }
            foreach (var ticket in data.tickets.Values.SelectMany(l => l))
            {
                ticket.opened_at = Move(ticket.opened_at);
                ticket.closed_at = Move(ticket.closed_at);
            }
        }

        /// <summary>The same scheme and port on 127.0.0.1, whatever host was given ("http://*:5080" -> "http://127.0.0.1:5080").</summary>
        static string Loopback(string url)
        {
            var i = url.IndexOf("://", StringComparison.Ordinal);
            var scheme = i < 0 ? "http" : url[..i].ToLowerInvariant();
            var authority = (i < 0 ? url : url[(i + 3)..]).Split('/')[0];
            var colon = authority.LastIndexOf(':');
            var port = colon < 0 || authority.EndsWith(']') ? (scheme == "https" ? "443" : "80") : authority[(colon + 1)..];
            return $"{scheme}://127.0.0.1:{port}";
        }

        static DateTime ParseDate(string value)
        {
            foreach (var format in DateFormats)
                if (DateTime.TryParseExact(value?.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                    return d;
            return DateTime.MinValue;
        }

        static bool TryInt(string value, out int result)
        {
            result = 0;
            return string.IsNullOrWhiteSpace(value) || int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>The Portuguese entry for a language starting with "pt" when there is one, else English.</summary>
        static T Pick<T>(Dictionary<string, T> texts, string language) where T : class
        {
            if (texts == null) return null;
            if ((language ?? "").Trim().StartsWith("pt", StringComparison.OrdinalIgnoreCase) && texts.TryGetValue("pt", out var pt)) return pt;
            return texts.TryGetValue("en", out var en) ? en : texts.Values.FirstOrDefault();
        }

        /// <summary>Lower case, no accents, words separated by single spaces, padded with a space each side.</summary>
        static string Normalize(string text)
        {
            var sb = new StringBuilder(" ");
            foreach (var c in (text ?? "").Normalize(NormalizationForm.FormD).ToLowerInvariant())
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark) continue;
                if (char.IsLetterOrDigit(c)) sb.Append(c);
                else if (sb[^1] != ' ') sb.Append(' ');
            }
            if (sb[^1] != ' ') sb.Append(' ');
            return sb.ToString();
        }
    }
}
