// Stand-in for the game's server (the FenvaDex platform the game's client talks to): a plain HTTP
// server bound to 127.0.0.1 only. It creates players with ids and auth tokens, keeps what is posted
// (players, leaderboard scores, analytics) in a Store, answers documents (levels, settings) from its
// data folder, and serves the files of the ".example" hosts from there under /<host>/<path>. It keeps
// each player's bank and inventory, changed only by the spends and grants the player sends and by
// store purchases whose receipt the store (PlatformStore) verifies; the catalogue is data/economy.json.
// Nothing is canned: answers come from the data folder and from what was sent. More endpoints are
// added with Map (see the routes below).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing;

namespace GameServerStandIn
{
    /// <summary>
    /// One request as a route sees it; Player is the caller's player document, or null.
    /// </summary>
    public sealed class Call
    {
        public NameValueCollection Query;
        public JObject Body;
        public JObject Player;
        public string PlayerId => (string)Player?["objectID"];
    }

    /// <summary>
    /// Thrown by a route to answer with an error status.
    /// </summary>
    public sealed class ServerError : Exception
    {
        public readonly int Code;
        public ServerError(int code, string status) : base(status) { Code = code; }
    }

    public sealed class GameServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly Dictionary<string, (Func<Call, object> handler, bool auth)> m_routes = new Dictionary<string, (Func<Call, object>, bool)>();
        private readonly object m_lock = new object();
        private readonly string m_dataFolder;

        public Store Store { get; }
        public string Url { get; }

        /// <summary>
        /// Starts on 127.0.0.1:port. dataFolder defaults to ServerData beside the program; without a
        /// storeFolder what is posted is kept in memory only.
        /// </summary>
        public GameServer(int port, string dataFolder = null, string storeFolder = null)
        {
            m_dataFolder = dataFolder ?? Path.Combine(AppContext.BaseDirectory, "ServerData");
            Store = new Store(storeFolder);
            Url = "http://127.0.0.1:" + port;
            MapPlayers();
            MapLeaderboards();
            MapEconomy();
            MapStorage();
            Map("POST", "/analytics", call =>
            {
                Store.Put("analytics", Guid.NewGuid().ToString("N"), new JObject { ["player"] = call.PlayerId, ["events"] = call.Body["events"], ["force_activate"] = call.Body["force_activate"] });
                return Answer(new JObject[0]);
            });
            // The cross-promotion ads (hits) and their locations (helpers); the media are files of the ".example" host.
            Map("GET", "/cross-promotion", call => Answer(Documents("/cross-promotion/ads"), Documents("/cross-promotion/locations")));
            m_listener.Prefixes.Add(Url + "/");
            m_listener.Start();
            Task.Run(Listen);
        }

        /// <summary>
        /// Starts a server for a base URL on this machine if its port is free; else null.
        /// </summary>
        public static GameServer StartIfFree(string url, string storeFolder = null)
        {
            var uri = new Uri(url);
            return uri.IsLoopback && IsPortFree(uri.Port) ? new GameServer(uri.Port, null, storeFolder) : null;
        }

        public static bool IsPortFree(int port)
        {
            try { var l = new TcpListener(IPAddress.Loopback, port); l.Start(); l.Stop(); return true; }
            catch (SocketException) { return false; }
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Adds an endpoint. With auth, the call needs the X-Auth-Token of a player.
        /// </summary>
        public void Map(string method, string path, Func<Call, object> handler, bool auth = true) => m_routes[method + " " + path] = (handler, auth);

        /// <summary>
        /// An answer in the client's shape: hits (in order), helpers, and anything else.
        /// </summary>
        public static JObject Answer(IEnumerable<JObject> hits, IEnumerable<JObject> helpers = null) =>
            new JObject { ["hits"] = new JArray(hits), ["helpers"] = new JArray(helpers ?? new JObject[0]) };

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public void Dispose()
        {
            try { m_listener.Close(); } catch (ObjectDisposedException) { }
        }

        // ------------------------------------------------------------------ routes

        private void MapPlayers()
        {
            Map("POST", "/users", call =>
            {
                string id = "p-" + Guid.NewGuid().ToString("N").Substring(0, 12), token = Guid.NewGuid().ToString("N");
                var player = new JObject { ["type"] = "player", ["objectID"] = id, ["country_code"] = call.Body["country_code"], ["updated"] = Now };
                Store.Put("players", id, player);
                Store.Put("tokens", token, new JObject { ["player"] = id });
                JObject answer = Answer(new[] { player });
                answer["auth"] = new JObject { ["playerId"] = id, ["token"] = token };
                return answer;
            }, auth: false);
            Map("GET", "/users", call =>
            {
                var found = (call.Query["ids"] ?? "").Split(',').Select(id => Store.Get("players", id)).Where(p => p != null).ToList();
                if (found.Count == 0) throw new ServerError(404, "no such player");
                return Answer(found);
            });
            Map("POST", "/users/me", call =>
            {
                foreach (JProperty field in call.Body.Properties().Where(p => p.Name != "objectID" && p.Name != "type")) call.Player[field.Name] = field.Value;
                call.Player["updated"] = Now;
                Store.Put("players", call.PlayerId, call.Player);
                return Answer(new[] { call.Player });
            });
            Map("POST", "/users/acquisition", call =>
            {
                JObject player = Store.Get("players", (string)call.Body["player_id"]) ?? throw new ServerError(404, "no such player");
                player["acquisition"] = call.Body["acquisition"];
                player["updated"] = Now;
                Store.Put("players", (string)player["objectID"], player);
                return Answer(new[] { player });
            });
        }

        /// <summary>
        /// A board per code ("default" without codes): the caller's best score (hit 0) and the
        /// others' (helpers).
        /// </summary>
        private void MapLeaderboards()
        {
            Func<Call, string[], JObject> board = (call, codes) =>
            {
                string code = codes.FirstOrDefault(c => c.Length > 0) ?? "default";
                var scores = Store.All("scores").Where(s => (string)s["code"] == code).OrderByDescending(s => (int)s["score"]).ToList();
                JObject own = scores.FirstOrDefault(s => (string)s["player"] == call.PlayerId)
                    ?? new JObject { ["type"] = "highscore", ["objectID"] = code + "/" + call.PlayerId, ["code"] = code, ["player"] = call.PlayerId, ["score"] = 0 };
                return Answer(new[] { own }, scores.Where(s => (string)s["player"] != call.PlayerId).Take(10));
            };
            Map("GET", "/leaderboards", call => board(call, (call.Query["codes"] ?? "").Split(',')));
            Map("POST", "/leaderboards", call =>
            {
                string[] codes = call.Body["codes"]?.ToObject<string[]>() ?? new string[0];
                int score = (int)call.Body["score"];
                foreach (string code in codes.Length == 0 ? new[] { "default" } : codes)
                {
                    string id = code + "/" + call.PlayerId;
                    JObject best = Store.Get("scores", id);
                    if (best == null || (int)best["score"] < score)
                        Store.Put("scores", id, new JObject { ["type"] = "highscore", ["objectID"] = id, ["code"] = code, ["player"] = call.PlayerId, ["score"] = score, ["updated"] = Now });
                }
                return board(call, codes);
            });
        }

        private JObject[] Catalogue(string key) => JObject.Parse(File.ReadAllText(DataFile("/economy.json")))[key].ToObject<JObject[]>();

        /// <summary>
        /// The player's "bank" or "inventory" (balances by code); a new bank holds the new-player balances.
        /// </summary>
        private JObject Holding(Call call, string kind)
        {
            JObject doc = Store.Get(kind, call.PlayerId);
            if (doc != null) return doc;
            doc = new JObject
            {
                ["type"] = kind, ["objectID"] = kind + "-" + call.PlayerId, ["updated"] = Now,
                ["balances"] = kind == "bank" ? JObject.Parse(File.ReadAllText(DataFile("/economy.json")))["new_player_bank"] : new JObject()
            };
            Store.Put(kind, call.PlayerId, doc);
            return doc;
        }

        private void MapEconomy()
        {
            Map("GET", "/products", call => Answer(Catalogue("products"), Catalogue("special_offers")));
            Map("GET", "/currencies", call => Answer(Catalogue("currencies")));
            Map("GET", "/inventory/items", call => Answer(Catalogue("inventory_items"),
                Catalogue("inventory_groups").Concat(Catalogue("inventory_categories")).Concat(Catalogue("item_rarities"))));
            Map("GET", "/bank", call => Answer(new[] { Holding(call, "bank") }));
            Map("GET", "/inventory", call => Answer(new[] { Holding(call, "inventory") }));
            // Spends and grants: each mutation once (by its id); none is kept if a balance would fall below 0
            // or if one grants an item that only a store purchase gives.
            Map("POST", "/economy/mutations", call =>
            {
                JObject bank = Holding(call, "bank"), inventory = Holding(call, "inventory");
                var storeOnly = Catalogue("products").Where(p => (bool?)p["requires_store_receipt"] == true)
                    .SelectMany(p => p["side_effects"]?.Select(e => (string)e["related_code"]) ?? Enumerable.Empty<string>()).ToList();
                var applied = new List<string>();
                foreach (JObject mutation in call.Body["mutations"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                {
                    string id = call.PlayerId + "/" + (string)mutation["id"], code = (string)mutation["code"];
                    if (Store.Get("mutations", id) != null || applied.Contains(id)) continue;
                    JObject balances = (JObject)((string)mutation["kind"] == "bank" ? bank : inventory)["balances"];
                    int balance = ((int?)balances[code] ?? 0) + (int)mutation["amount"];
                    if (balance < 0) throw new ServerError(409, "not enough " + code);
                    if ((string)mutation["kind"] != "bank" && (int)mutation["amount"] > 0 && storeOnly.Contains(code)) throw new ServerError(409, code + " is sold by the store only");
                    balances[code] = balance;
                    applied.Add(id);
                }
                bank["updated"] = inventory["updated"] = Now;
                Store.Put("bank", call.PlayerId, bank);
                Store.Put("inventory", call.PlayerId, inventory);
                applied.ForEach(id => Store.Put("mutations", id, new JObject()));
                return Answer(new[] { bank, inventory });
            });
            // A store purchase (or its restore) grants the product's items once per receipt, if the store paid it.
            Map("POST", "/economy/appstore-purchases", call =>
            {
                string code = (string)call.Body["product_definition_id"], payload = (string)call.Body["receipt"];
                if (code == null || PlatformStore.VerifyPayload(payload) != code) throw new ServerError(402, "receipt not valid");
                JObject product = Catalogue("products").FirstOrDefault(p => (string)p["code"] == code) ?? throw new ServerError(404, "no such product");
                JObject inventory = Holding(call, "inventory");
                var purchase = new JObject { ["type"] = "purchase", ["objectID"] = "purchase-" + payload, ["product_code"] = code, ["updated"] = Now };
                if (Store.Get("purchases", call.PlayerId + "/" + payload) == null)
                {
                    JObject balances = (JObject)inventory["balances"];
                    foreach (JObject effect in product["side_effects"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                        balances[(string)effect["related_code"]] = ((int?)balances[(string)effect["related_code"]] ?? 0) + (int)effect["quantity"];
                    inventory["updated"] = Now;
                    Store.Put("inventory", call.PlayerId, inventory);
                    Store.Put("purchases", call.PlayerId + "/" + payload, purchase);
                }
                return Answer(new[] { purchase }, new[] { inventory });
            });
        }

        /// <summary>
        /// Each player's saved game: a document per storage key, and the legacy blob.
        /// </summary>
        private void MapStorage()
        {
            Func<Call, string, JObject> find = (call, key) =>
                Store.Get("storage", call.PlayerId + "/" + key) ?? throw new ServerError(404, "no storage for " + key);
            Map("GET", "/storage", call => Answer(new[] { find(call, call.Query["storageKey"]) }));
            Map("POST", "/storage", call =>
            {
                string key = (string)call.Body["storageKey"] ?? throw new ServerError(400, "no storage key");
                var doc = new JObject { ["type"] = "storage", ["objectID"] = call.PlayerId + "/" + key, ["storageKey"] = key, ["data"] = call.Body["data"], ["updated"] = Now };
                Store.Put("storage", call.PlayerId + "/" + key, doc);
                return Answer(new[] { doc });
            });
            Map("GET", "/storage/legacy", call => Answer(new[] { find(call, "legacy") }));
            Map("POST", "/storage/legacy/clear", call =>
            {
                var doc = new JObject { ["type"] = "storage", ["objectID"] = call.PlayerId + "/legacy", ["storageKey"] = "legacy", ["data"] = new JObject { ["LECACY_DATA_CLEARED"] = true }, ["updated"] = Now };
                Store.Put("storage", call.PlayerId + "/legacy", doc);
                return Answer(new[] { doc });
            });
        }

        // ------------------------------------------------------------------ serving

        private async Task Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await m_listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 200;
            byte[] body;
            string type = "application/json";
            try
            {
                string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimEnd('/');
                lock (m_lock)
                {
                    if (m_routes.TryGetValue(request.HttpMethod + " " + path, out var route))
                        body = Encoding.UTF8.GetBytes(route.handler(NewCall(request, route.auth)).ToString());
                    else if (request.HttpMethod == "GET" && path.Split('/')[1].EndsWith(".example", StringComparison.Ordinal))
                    {
                        body = File.ReadAllBytes(DataFile(path) ?? throw new ServerError(404, "no such file"));
                        type = path.EndsWith(".json", StringComparison.Ordinal) ? "application/json" : "text/html";
                    }
                    else if (request.HttpMethod == "GET")
                        body = Encoding.UTF8.GetBytes(Answer(Documents(path)).ToString());
                    else
                        throw new ServerError(404, "no such endpoint");
                }
            }
            catch (Exception e)
            {
                status = e is ServerError ? ((ServerError)e).Code : 500;
                body = Encoding.UTF8.GetBytes(new JObject { ["code"] = status, ["status"] = e.Message }.ToString());
            }
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                // The whole answer in one write, with its length, so the connection does not wait on
                // delayed acknowledgements between headers and body.
                context.Response.Close(body, false);
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException) { }
        }

        private Call NewCall(HttpListenerRequest request, bool auth)
        {
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
            var call = new Call
            {
                Query = HttpUtility.ParseQueryString(request.Url.Query),
                Body = text.Trim().Length > 0 ? JObject.Parse(text) : new JObject()
            };
            JObject token = Store.Get("tokens", request.Headers["X-Auth-Token"] ?? "");
            if (token != null) call.Player = Store.Get("players", (string)token["player"]);
            if (auth && call.Player == null) throw new ServerError(401, "unknown player");
            return call;
        }

        /// <summary>
        /// The file of the data folder at the path, or null; never outside the folder.
        /// </summary>
        private string DataFile(string path)
        {
            string root = Path.GetFullPath(m_dataFolder), file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
            return file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) && (File.Exists(file) || Directory.Exists(file)) ? file : null;
        }

        /// <summary>
        /// The document at data/&lt;path&gt;.json, or each document in data/&lt;path&gt;/ by file name.
        /// A document's objectID defaults to its file name and its "updated" to the file's time.
        /// </summary>
        private IEnumerable<JObject> Documents(string path)
        {
            string file = DataFile(path + ".json"), folder = DataFile(path);
            IEnumerable<string> files = file != null ? new[] { file }
                : folder != null && Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal)
                : throw new ServerError(404, "no such document");
            foreach (string f in files)
            {
                JObject doc = JObject.Parse(File.ReadAllText(f));
                doc["objectID"] ??= Path.GetFileNameWithoutExtension(f);
                doc["updated"] ??= new DateTimeOffset(File.GetLastWriteTimeUtc(f)).ToUnixTimeMilliseconds();
                yield return doc;
            }
        }
    }

    /// <summary>
    /// What the server keeps: documents by collection and id, in memory, and in a folder when given one.
    /// </summary>
    public sealed class Store
    {
        private readonly Dictionary<string, Dictionary<string, JObject>> m_collections = new Dictionary<string, Dictionary<string, JObject>>();
        private readonly string m_file;

        public Store(string folder)
        {
            if (folder == null) return;
            Directory.CreateDirectory(folder);
            m_file = Path.Combine(folder, "store.json");
            if (File.Exists(m_file)) m_collections = JObject.Parse(File.ReadAllText(m_file)).ToObject<Dictionary<string, Dictionary<string, JObject>>>();
        }

        // The listener answers on several threads while a test reads, so each call holds the store.
        public JObject Get(string collection, string id)
        {
            lock (m_collections) return m_collections.TryGetValue(collection, out var docs) && docs.TryGetValue(id, out JObject doc) ? (JObject)doc.DeepClone() : null;
        }

        public List<JObject> All(string collection)
        {
            lock (m_collections) return m_collections.TryGetValue(collection, out var docs) ? docs.Values.Select(d => (JObject)d.DeepClone()).ToList() : new List<JObject>();
        }

        public void Put(string collection, string id, JObject doc)
        {
            lock (m_collections) PutLocked(collection, id, doc);
        }

        private void PutLocked(string collection, string id, JObject doc)
        {
            if (!m_collections.TryGetValue(collection, out var docs)) m_collections[collection] = docs = new Dictionary<string, JObject>();
            docs[id] = (JObject)doc.DeepClone();
            if (m_file == null) return;
            // Written aside and moved in, so a stop half-way leaves the last whole store.
            File.WriteAllText(m_file + ".tmp", JObject.FromObject(m_collections).ToString());
            File.Move(m_file + ".tmp", m_file, true);
        }
    }
}
