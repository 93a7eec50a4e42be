// Stand-in for the rates web API and the Parse server (neither can be reached here): one small
// HTTP server on 127.0.0.1. Rates are computed from a CSV of EUR-based daily rates; Parse classes
// are kept in memory while it runs.
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class StandInServers
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly SortedDictionary<DateTime, Dictionary<string, decimal>> eur = new SortedDictionary<DateTime, Dictionary<string, decimal>>();
        private readonly Dictionary<string, List<JObject>> classes = new Dictionary<string, List<JObject>>();

        /// <summary>
        /// The CSV: a header "date,USD,GBP,..." then one row of EUR-based rates per date.
        /// </summary>
        public StandInServers(string ratesCsv)
        {
            var lines = File.ReadAllLines(ratesCsv).Where(l => l.Trim() != "").ToList();
            var codes = lines[0].Split(',');
            foreach (var line in lines.Skip(1))
            {
                var cells = line.Split(',');
                var rates = new Dictionary<string, decimal> { ["EUR"] = 1m };
                for (var i = 1; i < cells.Length; i++)
                    if (cells[i] != "")
                        rates[codes[i]] = decimal.Parse(cells[i], CultureInfo.InvariantCulture);
                eur[DateTime.Parse(cells[0], CultureInfo.InvariantCulture)] = rates;
            }
        }

        public string BaseUrl { get; private set; }

        public void Start(int port)
        {
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Serve(context));
                }
            });
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve(HttpListenerContext context)
        {
            int status;
            JToken body;
            try
            {
                var path = context.Request.Url.AbsolutePath.Trim('/');
                if (path.StartsWith("classes/"))
                    (status, body) = Parse(context.Request, path.Split('/').Skip(1).ToArray());
                else
                    (status, body) = Rates(path, context.Request.QueryString["from"] ?? "EUR", context.Request.QueryString["to"]);
            }
            catch (Exception ex)
            {
                (status, body) = (400, new JObject { ["message"] = ex.Message });
            }
            var bytes = Encoding.UTF8.GetBytes(body.ToString(Newtonsoft.Json.Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// GET /latest or /{from-date}..{to-date}: the rate of 1 "from" in each "to" currency,
        /// eur[to] / eur[from]; a currency the table lacks is left out.
        /// </summary>
        private (int, JToken) Rates(string path, string from, string to)
        {
            var symbols = (to ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            if (path == "latest")
            {
                var last = eur.Last();
                return (200, new JObject
                {
                    ["amount"] = 1.0,
                    ["base"] = from,
                    ["date"] = last.Key.ToString("yyyy-MM-dd"),
                    ["rates"] = Cross(last.Value, from, symbols)
                });
            }
            var range = path.Split("..");
            if (range.Length != 2)
                return (404, new JObject { ["message"] = "not found" });
            var start = DateTime.Parse(range[0], CultureInfo.InvariantCulture);
            var end = range[1] == "" ? DateTime.MaxValue : DateTime.Parse(range[1], CultureInfo.InvariantCulture);
            var rates = new JObject();
            foreach (var day in eur.Where(d => d.Key >= start && d.Key <= end))
                rates[day.Key.ToString("yyyy-MM-dd")] = Cross(day.Value, from, symbols);
            return (200, new JObject
            {
                ["amount"] = 1.0,
                ["base"] = from,
                ["start_date"] = range[0],
                ["end_date"] = range[1],
                ["rates"] = rates
            });
        }

        private static JObject Cross(Dictionary<string, decimal> day, string from, string[] symbols)
        {
            var rates = new JObject();
            if (!day.ContainsKey(from))
                return rates;
            foreach (var symbol in symbols.Length > 0 ? symbols : day.Keys.Where(k => k != from).ToArray())
                if (day.ContainsKey(symbol))
                    rates[symbol] = Math.Round(day[symbol] / day[from], 6);
            return rates;
        }

        /// <summary>
        /// Parse REST: GET /classes/C (where, order, limit), POST /classes/C, PUT and DELETE
        /// /classes/C/{objectId}. Requests need the X-Parse-Application-Id header.
        /// </summary>
        private (int, JToken) Parse(HttpListenerRequest request, string[] path)
        {
            // Any non-empty application id is accepted here, while the Parse server rejects an id
            // that differs from the one it was configured with.
            if (string.IsNullOrEmpty(request.Headers["X-Parse-Application-Id"]))
                return (403, new JObject { ["error"] = "unauthorized" });
            var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            lock (classes)
            {
                if (!classes.TryGetValue(path[0], out var rows))
                    classes[path[0]] = rows = new List<JObject>();
                var row = path.Length > 1 ? rows.FirstOrDefault(r => (string)r["objectId"] == path[1]) : null;
                if (path.Length > 1 && row == null)
                    return (404, new JObject { ["code"] = 101, ["error"] = "Object not found." });
                switch (request.HttpMethod)
                {
                    case "GET":
                        if (row != null)
                            return (200, row);
                        return (200, new JObject { ["results"] = new JArray(Query(rows, request.QueryString["where"], request.QueryString["order"], request.QueryString["limit"])) });
                    case "POST":
                        var created = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
                        created["objectId"] = Guid.NewGuid().ToString("N").Substring(0, 10);
                        created["createdAt"] = created["updatedAt"] = now;
                        rows.Add(created);
                        return (201, new JObject { ["objectId"] = created["objectId"], ["createdAt"] = now });
                    case "PUT":
                        row.Merge(JObject.Parse(new StreamReader(request.InputStream).ReadToEnd()));
                        row["updatedAt"] = now;
                        return (200, new JObject { ["updatedAt"] = now });
                    case "DELETE":
                        rows.Remove(row);
                        return (200, new JObject());
                }
            }
            return (405, new JObject { ["error"] = "method not allowed" });
        }

        private static IEnumerable<JObject> Query(List<JObject> rows, string where, string order, string limit)
        {
            IEnumerable<JObject> result = rows;
            if (!string.IsNullOrEmpty(where))
            {
                var condition = JObject.Parse(where);
                IEnumerable<JObject> equalities = condition["$and"] != null ? condition["$and"].Children<JObject>() : new[] { condition };
                // Each key is matched by deep equality, so an operator object such as {"$gt":5} is
                // compared as a literal value instead of being applied as a comparison, as the
                // Parse server does.
                foreach (var pair in equalities.SelectMany(e => e.Properties()).ToList())
                    result = result.Where(r => JToken.DeepEquals(r[pair.Name], pair.Value));
            }
            if (!string.IsNullOrEmpty(order))
            {
                var field = order.TrimStart('-');
                // Sorts by a single key compared as strings, whereas the Parse server takes a
                // comma-separated list of keys and orders numbers by value.
                result = order.StartsWith("-") ? result.OrderByDescending(r => (string)r[field]) : result.OrderBy(r => (string)r[field]);
            }
            // With no limit every matching row comes back, while the Parse server returns at most
            // 100 by default.
            if (!string.IsNullOrEmpty(limit))
                result = result.Take(int.Parse(limit));
            return result.ToList();
        }
    }
}
