// The cloud service's routes, exactly as the app builds them (SharedClasses/WebServices.cs): location check,
// login with bearer tokens that expire, each location's data, label history upload, printer and
// icon files. Data comes from store.json, whose rows link a location to its food item lists, the
// lists to their items, batches and the items to their prep, nutrition and GNG rows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace CloudService
{
    public class CloudServer
    {
        private readonly object gate = new object();
        private readonly ConcurrentDictionary<string, (string LocationCode, DateTime Expires)> tokens = new ConcurrentDictionary<string, (string, DateTime)>();
        private JsonObject store;

        public WebApplication App { get; private set; }
        public string Url { get; private set; }
        public string StoreFolder { get; private set; }
        private string StorePath => Path.Combine(StoreFolder, "store.json");

        /// <summary>Starts the service on the url (port 0 takes a free port) with the store in that folder.</summary>
        public static CloudServer Start(string url, string storeFolder)
        {
            var server = new CloudServer { StoreFolder = Path.GetFullPath(storeFolder) };
            if (!File.Exists(server.StorePath)) CopySeed(Path.Combine(AppContext.BaseDirectory, "seed"), server.StoreFolder);
            server.store = JsonNode.Parse(File.ReadAllText(server.StorePath)).AsObject();
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            server.App = builder.Build();
            server.Map(server.App);
            server.App.StartAsync().GetAwaiter().GetResult();
            server.Url = server.App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().Replace("[::]", "127.0.0.1");
            return server;
        }

        public Task StopAsync() => App.StopAsync();

        private static void CopySeed(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        /// <summary>A copy of a collection of the store, for reading.</summary>
        public List<JsonObject> Rows(string name)
        {
            lock (gate) return (store[name] as JsonArray ?? new JsonArray()).Select(r => r.DeepClone().AsObject()).ToList();
        }

        private void Map(WebApplication app)
        {
            app.MapGet("/api/Locations/validatelocationcode", (string locationCode) =>
            {
                var location = Location(locationCode);
                if (location == null) return Results.NoContent();
                return Reply(new JsonObject
                {
                    ["locationId"] = location["locationId"]?.DeepClone(),
                    ["locationCode"] = location["locationCode"]?.DeepClone(),
                    ["description"] = location["description"]?.DeepClone(),
                    ["settings"] = location["settings"]?.DeepClone(),
                });
            });

            app.MapPost("/api/Login/enduserlogin", async (HttpRequest request) =>
            {
                var auth = (await JsonNode.ParseAsync(request.Body)).AsObject();
                string username = Field(auth, "username"), password = Field(auth, "password"), code = Field(auth, "locationCode");
                var location = Location(code);
                if (location == null) return Results.Unauthorized();
                var user = Rows("users").FirstOrDefault(u =>
                    (string)u["username"] == username && (string)u["password"] == password && ((JsonArray)u["locationIds"]).Any(id => (int)id == (int)location["locationId"]));
                bool byLocation = bool.TryParse(Field(auth, "loginWithLocationCodeOnlyIsValid"), out var only) && only && (bool?)location["settings"]?["autoLogIn"] == true;
                if (user == null && !byLocation) return Results.Unauthorized();
                var account = Rows("accounts").First(a => (int)a["accountId"] == (int)location["accountId"]);
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = ((string)location["locationCode"], DateTime.UtcNow.AddMinutes((int?)store["tokenMinutes"] ?? 480));
                return Reply(new JsonObject
                {
                    ["endUserLoginID"] = user?["endUserLoginID"]?.DeepClone() ?? 0,
                    ["fullName"] = user?["fullName"]?.DeepClone() ?? (string)location["description"],
                    ["languageId"] = 1,
                    ["localeCode"] = "en-US",
                    ["accountID"] = account["accountId"].DeepClone(),
                    ["accountDescription"] = account["description"].DeepClone(),
                    ["token"] = token,
                    ["locationId"] = location["locationId"].DeepClone(),
                    ["locationCode"] = location["locationCode"].DeepClone(),
                });
            });

            MapData(app, "/api/Category/categoriesByLocationcode", "categoryList", d => Where("categories", "categoryId", d.Items.Select(i => i["categoryId"])));
            MapData(app, "/api/FoodItemList/foodlistsbylocationcode", "foodItemLists", d => d.Lists);
            MapData(app, "/api/FoodItem/fooditemsbylocationcode", "foodItems", d => d.Items);
            MapData(app, "/api/Batch/batchesbylocationCode", "batches", d => d.Batches);
            MapData(app, "/api/Batch/batchitemsbylocationcode", "batchItems", d => Where("batchItems", "batchId", d.Batches.Select(b => b["batchId"])));
            MapData(app, "/api/Label/labelElementsByLocationCode", "labelElements", d => Where("labelElements", "labelTemplateId", d.Templates.Select(t => t["labelTemplateId"])));
            MapData(app, "/api/Label/labelTemplatesByLocationCode", "labelTemplates", d => d.Templates);
            MapData(app, "/api/Label/labelTypesByLocationCode", "labelTypes", d => Where("labelTypes", "labelTypeId", d.Templates.Select(t => t["labelTypeId"])));
            MapData(app, "/api/FoodItem/getFoodItemGNGsByLocationCodeV2", "foodItemGNGList", d => Where("foodItemGNGs", "foodItemId", d.Items.Select(i => i["foodItemId"])));
            MapData(app, "/api/FoodItem/foodItemPrepsByLocationcode", "foodItemPrepList", d => Where("foodItemPreps", "foodItemId", d.Items.Select(i => i["foodItemId"])));
            MapData(app, "/api/FoodItem/getFoodItemNutrisByLocationCodeV2", "foodItemNutriList", d => Where("foodItemNutris", "foodItemId", d.Items.Select(i => i["foodItemId"])));
            MapData(app, "/api/Locations/locationByLocationCode", "locationDetails", d => d.Location);
            MapData(app, "/api/Shift/shiftSchedules", "shiftSchedules", d => d.Schedules);
            MapData(app, "/api/Shift/shiftScheduleItems", "shiftScheduleItems", d => Where("shiftScheduleItems", "shiftScheduleId", d.Schedules.Select(s => s["shiftScheduleId"])));
            MapData(app, "/api/Settings/appSettingsByLocationCode/{code}", "settings", d => d.Location["settings"]);
            MapData(app, "/api/Printer/getPrinters", "printers", d => Rows("printers"));
            MapData(app, "/api/Printer/getPrinterXrefs", "printerXrefs", d => Rows("printerXrefs"));
            MapData(app, "/api/ReleaseNotes/releaseNotes", "releaseNoteLists", d => Rows("releaseNotes"));
            MapData(app, "/api/Printer/getLatestPrinterFiles", "printerFiles", d => Rows("printerFiles"));
            MapData(app, "/api/Icon/geticonlist", "iconList", d => Rows("icons"));

            app.MapPost("/api/Label/syncLabelPrintingData", async (HttpRequest request) =>
            {
                if (Session(request, null) == null) return Results.Unauthorized();
                var body = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var rows = (JsonArray)(body["LabelPrintData"] ?? body["labelPrintData"]);
                lock (gate)
                {
                    var history = store["labelHistory"] as JsonArray ?? (JsonArray)(store["labelHistory"] = new JsonArray());
                    foreach (var row in rows) history.Add(row.DeepClone());
                    File.WriteAllText(StorePath, store.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                }
                return Reply(new JsonObject());
            });

            app.MapGet("/printerconfigfiles/{name}", (string name) => FileReply(Path.Combine("printerconfigfiles", name)));
            app.MapGet("/files/{**path}", (string path) => FileReply(path));
        }

        private IResult FileReply(string relative)
        {
            var root = Path.Combine(StoreFolder, "files");
            var path = Path.GetFullPath(Path.Combine(root, relative));
            return path.StartsWith(root) && File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
        }

        /// <summary>A data route: checks the bearer token (and that it belongs to the location asked for) and replies with the rows under their list name.</summary>
        private void MapData(WebApplication app, string route, string listName, Func<LocationData, object> rows)
        {
            app.MapGet(route, (HttpRequest request) =>
            {
                string code = request.Query.FirstOrDefault(q => q.Key.Equals("locationCode", StringComparison.OrdinalIgnoreCase)).Value.FirstOrDefault()
                    ?? request.RouteValues["code"] as string;
                var location = Session(request, code);
                if (location == null) return Results.Unauthorized();
                var data = new LocationData(this, location);
                var value = rows(data);
                var node = value is JsonNode json ? json.DeepClone() : JsonSerializer.SerializeToNode(value);
                return Reply(new JsonObject { [listName] = Absolute(node, request) });
            });
        }

        /// <summary>The token's location, when the token is known, not expired and (for a location's data) for that location.</summary>
        private JsonObject Session(HttpRequest request, string code)
        {
            string header = request.Headers.Authorization.FirstOrDefault() ?? "";
            if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header.Substring(7).Trim(), out var session) || session.Expires < DateTime.UtcNow) return null;
            if (code != null && !string.Equals(code, session.LocationCode, StringComparison.OrdinalIgnoreCase)) return null;
            return Location(session.LocationCode);
        }

        private JsonObject Location(string code) =>
            Rows("locations").FirstOrDefault(l => string.Equals((string)l["locationCode"], code, StringComparison.OrdinalIgnoreCase));

        private List<JsonObject> Where(string name, string key, IEnumerable<JsonNode> values)
        {
            var wanted = new HashSet<int>(values.Where(v => v != null).Select(v => (int)v));
            return Rows(name).Where(r => r[key] != null && wanted.Contains((int)r[key])).ToList();
        }

        /// <summary>Relative file fields (iconPath, imageUrl, fileLocation) become addresses of this service.</summary>
        private static JsonNode Absolute(JsonNode node, HttpRequest request)
        {
            foreach (var row in node is JsonArray array ? array.OfType<JsonObject>() : new[] { node as JsonObject }.Where(o => o != null))
                foreach (var field in new[] { "iconPath", "imageUrl", "fileLocation" })
                    if (row[field] is JsonValue value && value.TryGetValue(out string text) && !text.StartsWith("http"))
                        row[field] = $"{request.Scheme}://{request.Host}/files/{text}";
            return node;
        }

        private static IResult Reply(JsonObject body)
        {
            body["status"] = true;
            body["statusId"] = 1;
            body["statusCode"] = "OK";
            body["httpStatusCode"] = 200;
            body["message"] = "Success";
            return Results.Content(body.ToJsonString(), "application/json");
        }

        private static string Field(JsonObject body, string name) =>
            body.FirstOrDefault(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value?.ToString();

        /// <summary>What one location sees: its lists, their items and batches, its account's templates and shifts.</summary>
        private class LocationData
        {
            public LocationData(CloudServer server, JsonObject location)
            {
                Location = location;
                int id = (int)location["locationId"], account = (int)location["accountId"];
                Lists = server.Rows("foodItemLists").Where(l => ((JsonArray)l["locationIds"]).Any(x => (int)x == id)).ToList();
                var listIds = Lists.Select(l => l["foodItemListId"]).ToList();
                Items = server.Where("foodItems", "foodItemListId", listIds);
                Batches = server.Where("batches", "foodItemListId", listIds);
                Templates = server.Rows("labelTemplates").Where(t => (int)t["accountId"] == account).ToList();
                Schedules = server.Rows("shiftSchedules").Where(s => (int)s["accountId"] == account).ToList();
            }

            public JsonObject Location { get; }
            public List<JsonObject> Lists { get; }
            public List<JsonObject> Items { get; }
            public List<JsonObject> Batches { get; }
            public List<JsonObject> Templates { get; }
            public List<JsonObject> Schedules { get; }
        }
    }
}
