// Stands in for the app's web API server: hosting, request parameters and the shared data look-ups.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EdgeApi
{
    public static class ApiServer
    {
        /// <summary>Builds the server on <paramref name="url"/>, maps every route, starts it and returns it.</summary>
        public static WebApplication Start(string url)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            var api = new Api(AppContext.BaseDirectory);
            app.Use(async (ctx, next) => { await Task.Delay(30); await next(ctx); }); // a network's latency: no answer is there as soon as asked
            app.MapMethods("api/{**route}", new[] { "GET", "POST" }, (HttpContext ctx, string route) => api.Handle(ctx, route));
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }

    /// <summary>The query string of one request: names matched without regard to case.</summary>
    public class Q
    {
        public IQueryCollection Query;
        public JToken Body;
        public string Base;

        // A value comes from the query string, or from a posted JSON object (as the passwords are).
        public bool Has(params string[] names) => names.All(n => Query.ContainsKey(n) || (Body as JObject)?[n] != null);
        public string S(string name) => Query.TryGetValue(name, out var v) ? (string)v ?? "" : (string)(Body as JObject)?[name] ?? "";
        public int I(string name) => int.TryParse(S(name).Trim(), out int i) ? i : 0;
        public bool B(string name) => bool.TryParse(S(name).Trim(), out bool b) && b;
        public double D(string name) => double.TryParse(S(name).Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;

        private static readonly string[] Formats = { "yyyy-MM-dd", "yyyy-M-d", "dd/MM/yyyy hh:mm:ss tt", "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy", "yyyy-MM-ddTHH:mm:ss" };

        /// <summary>A date in one of the forms the client sends ("yyyy-MM-01", "dd/MM/yyyy hh:mm:ss tt" with any AM/PM case).</summary>
        public DateTime Date(string name)
        {
            string s = S(name).Trim().Replace(".", "").ToUpperInvariant();
            if (DateTime.TryParseExact(s, Formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime d)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d))
                return d;
            return Api.Now;
        }
    }

    public partial class Api
    {
        private readonly JObject data;
        private readonly string folder;
        private readonly Dictionary<string, Func<Q, object>> routes;
        private readonly Dictionary<string, int[]> savedOrders = new Dictionary<string, int[]>();
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static DateTime Now
        {
            get { var n = DateTime.Now; return new DateTime(n.Year, n.Month, n.Day, n.Hour, n.Minute, n.Second); }
        }

        public static DateTime Today => DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);

        public Api(string folder)
        {
            this.folder = folder;
            data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "data.json")));
            // Relative times in the data become dates of this run, so the data always looks current.
            foreach (var a in Rows("alerts"))
            {
                DateTime at = Now.AddHours(-(double)a["hoursAgo"]).AddSeconds(-Now.Second);
                a["AlertDate"] = at;
                a["GenerateDate"] = at;
                a["ReceivedDate"] = at.AddMinutes(1);
                if ((bool)a["IsAcknowledged"])
                {
                    a["AcknowledgedDate"] = at.AddHours(1);
                }
            }
            foreach (var c in Rows("comments"))
            {
                c["CommentDateTime"] = Now.AddHours(-(double)c["hoursAgo"]).ToString("yyyy-MM-ddTHH:mm:ss", Inv);
            }
            foreach (var t in Rows("thresholds"))
            {
                t["ValidFrom"] = Now.AddHours((double)t["fromHours"]);
                t["ValidTo"] = Now.AddHours((double)t["toHours"]);
                t["CreateDate"] = t["ValidFrom"];
                t["IsActive"] = true;
            }
            routes = Routes();
        }

        /// <summary>Answers one request with JSON; an unknown route gives 404.</summary>
        public async Task Handle(HttpContext ctx, string route)
        {
            var q = new Q { Query = ctx.Request.Query, Base = $"{ctx.Request.Scheme}://{ctx.Request.Host}/" };
            if (HttpMethods.IsPost(ctx.Request.Method))
            {
                string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                q.Body = string.IsNullOrWhiteSpace(body) ? new JObject() : JToken.Parse(body);
            }
            string name = (route ?? "").Trim('/');
            if (!routes.TryGetValue(name, out var f))
            {
                ctx.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            object result;
            lock (data)
            {
                result = f(q);
            }
            string json = JsonConvert.SerializeObject(result ?? new JObject()).Replace("{base}", q.Base);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(json);
        }

        // ---- data helpers ----
        private IEnumerable<JObject> Rows(string table) => ((JArray)data[table] ?? new JArray()).Cast<JObject>();
        private string T(string key) => (string)data["texts"][key];
        private static string F(string format, params object[] args) => string.Format(Inv, format, args);
        private static bool In(JToken list, JToken value) => list != null && list.Any(v => v.ToString() == value.ToString());
        private static JObject Out(JObject row, params string[] drop)
        {
            var o = (JObject)row.DeepClone();
            foreach (var d in drop)
            {
                o.Remove(d);
            }
            return o;
        }

        /// <summary>Months between the current month and the month of <paramref name="d"/> (0 = this month).</summary>
        private static int Off(DateTime d) => (Today.Year * 12 + Today.Month) - (d.Year * 12 + d.Month);
        private static DateTime MonthAt(int off) => new DateTime(Today.Year, Today.Month, 1).AddMonths(-off);
        private static string Mon(int off) => MonthAt(off).ToString("MMM yy", Inv);

        /// <summary>The day a daily widget reports: yesterday for the current month, else the month's last day.</summary>
        private static DateTime ReportDay(int off) => off <= 0 ? Today.AddDays(-1) : MonthAt(off).AddMonths(1).AddDays(-1);

        private JObject UserByName(string name) => Rows("users").FirstOrDefault(u => string.Equals((string)u["LoginName"], name?.Trim(), StringComparison.OrdinalIgnoreCase));
        private JObject UserById(int id) => Rows("users").FirstOrDefault(u => (int)u["LoginId"] == id);
        private JObject Site(string siteRefNo) => Rows("sites").FirstOrDefault(s => (string)s["SiteRefNo"] == siteRefNo?.Trim());

        /// <summary>Sites the user may see (all when no user is known), in a portfolio (0 = any) and one site ("" = all).</summary>
        private List<JObject> Sites(JObject user, int portfolioId, string siteRefNo)
        {
            return Rows("sites").Where(s => user == null || (In(user["Portfolios"], s["PortfolioId"]) && (user["Sites"] == null || In(user["Sites"], s["SiteRefNo"]))))
                .Where(s => portfolioId == 0 || (int)s["PortfolioId"] == portfolioId)
                .Where(s => string.IsNullOrWhiteSpace(siteRefNo) || (string)s["SiteRefNo"] == siteRefNo.Trim()).ToList();
        }

        private JObject Portfolio(JToken id) => Rows("portfolios").FirstOrDefault(p => p["PortFolioId"].ToString() == id?.ToString());

        // ---- readings ----
        private JArray Series(JObject site, int cat) => (JArray)Rows("readings").FirstOrDefault(r => (string)r["s"] == (string)site["SiteRefNo"] && (int)r["c"] == cat)?["v"];

        /// <summary>A site's monthly reading of a category in a unit, <paramref name="off"/> months back; null if not held.</summary>
        private double? Val(JObject site, JObject cat, JObject unit, int off)
        {
            var v = Series(site, (int)cat["CategoryID"]);
            if (v == null || unit == null || !In(unit["cats"], cat["CategoryID"]) || off < 0 || off >= v.Count)
            {
                return null;
            }
            return (double)v[off] * (double)unit["f"] / ((bool?)unit["perNla"] == true ? (double)site["NLAValue"] : 1);
        }

        /// <summary>Sum of <paramref name="months"/> readings ending <paramref name="off"/> months back; null if any is missing.</summary>
        private double? Sum(JObject site, JObject cat, JObject unit, int off, int months)
        {
            double total = 0;
            for (int i = 0; i < months; i++)
            {
                var v = Val(site, cat, unit, off + i);
                if (v == null)
                {
                    return null;
                }
                total += v.Value;
            }
            return total;
        }

        /// <summary>Categories with readings at any of the sites.</summary>
        private List<JObject> Categories(IEnumerable<JObject> sites) => Rows("categories").Where(c => sites.Any(s => Series(s, (int)c["CategoryID"]) != null)).ToList();
        private JObject Category(int id, IEnumerable<JObject> sites) => Categories(sites).FirstOrDefault(c => id == 0 || (int)c["CategoryID"] == id);
        private List<JObject> Units(JObject cat) => cat == null ? new List<JObject>() : Rows("units").Where(u => In(u["cats"], cat["CategoryID"])).ToList();
        private JObject Unit(string id, JObject cat) => Units(cat).FirstOrDefault(u => !int.TryParse(id, out int i) || i == 0 || (int)u["UnitID"] == i);
        private JObject CatById(int id) => Rows("categories").FirstOrDefault(c => (int)c["CategoryID"] == id);
        private JObject UnitById(int id) => Rows("units").FirstOrDefault(u => (int)u["UnitID"] == id);

        /// <summary>The unit's short text, the part between brackets ("Energy (kWh)" gives "kWh").</summary>
        private static string Short(JObject unit)
        {
            string n = (string)unit["UnitName"];
            int a = n.IndexOf('('), b = n.LastIndexOf(')');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }

        /// <summary>Mean of a weather station's parameters (e.g. max and min temperature) for a month.</summary>
        private double? StationMean(string station, JToken parameters, int off)
        {
            var st = Rows("stations").FirstOrDefault(s => (string)s["WeatherStationNumber"] == station);
            var vals = st?["p"].Where(p => In(parameters, p["bomParameterId"]) && off >= 0 && off < p["v"].Count()).Select(p => (double)p["v"][off]).ToList();
            return vals == null || vals.Count == 0 ? null : vals.Average();
        }

        /// <summary>One day's share of a monthly total, weighted by the weekday factors.</summary>
        private double DayTotal(double monthTotal, DateTime day)
        {
            var wf = data["weekdayFactors"].Select(f => (double)f).ToList();
            return monthTotal / DateTime.DaysInMonth(day.Year, day.Month) * wf[(int)day.DayOfWeek] / wf.Average();
        }
    }
}
