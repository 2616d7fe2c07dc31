// Stand-in for the game's server behind AppInfo.SynapseServerUrl: POST api.php?message=<name>&user_id=<id>
// (the messages GameService sends, answered in GameServer.Messages.cs), GET assets/<file> and GET of the
// root (the reconnect ping). It listens on 127.0.0.1 only, reads the game's static data from data.json
// (embedded in this assembly) and keeps accounts and saves in <dataFolder>/server-state.json, so a second
// start on the same folder finds them. A <dataFolder>/data.json is this server's setting: its keys
// override the embedded data's (objects key by key), e.g. {"config_data": {"explore_mission_version": 1}}
// runs the explore-mission variant.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace Server
{
    public static partial class GameServer
    {
        private static HttpListener _listener;
        private static Thread _thread;
        private static string _statePath;
        private static JsonObject _state;
        private static JsonObject _data;

        public static bool IsRunning { get { return _listener != null && _listener.IsListening; } }

        /// <summary>
        /// Stops a running server first, so calling it again restarts on the given folder.
        /// </summary>
        public static void Start(int port, string dataFolder)
        {
            Stop();
            using (var stream = typeof(GameServer).Assembly.GetManifestResourceStream("Server.data.json"))
            {
                _data = JsonNode.Parse(stream).AsObject();
            }
            Directory.CreateDirectory(dataFolder);
            string settings = Path.Combine(dataFolder, "data.json");
            if (File.Exists(settings))
            {
                Merge(_data, JsonNode.Parse(File.ReadAllText(settings)).AsObject());
            }
            _statePath = Path.Combine(dataFolder, "server-state.json");
            _state = File.Exists(_statePath) ? JsonNode.Parse(File.ReadAllText(_statePath)).AsObject() : new JsonObject();

            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start(_listener);
        }

        public static void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            // Closing ends the serving loop; a GetContext that Close does not wake (seen on Linux)
            // is left to its background thread rather than waited for.
            _listener.Close();
            _thread.Join(1000);
            _listener = null;
        }

        /// <summary>
        /// Stand-in member (not server API), for tests: a new server build goes live, as a deploy
        /// would; the replies that follow carry its API version and the lowest client version it
        /// takes. The next Start reads data.json again.
        /// </summary>
        public static void Deploy(string version, int clientVersion)
        {
            var data = _data.DeepClone().AsObject();
            data["version"] = version;
            data["client_version"] = clientVersion;
            _data = data;
        }

        /// <summary>
        /// Stand-in member (not server API), for tests: changes a user's record as time passing would
        /// (an earlier last visit, a boost or a claim longer ago). Call it with no request in flight.
        /// </summary>
        public static void EditUser(string userID, Action<JsonObject> edit)
        {
            edit(Obj(_state, "users")[userID].AsObject());
            File.WriteAllText(_statePath, _state.ToJsonString());
        }

        /// <summary>
        /// Requests are answered one at a time, in arrival order.
        /// </summary>
        private static void Serve(object listener)
        {
            var http = (HttpListener)listener;
            while (http.IsListening)
            {
                try
                {
                    Respond(http.GetContext());
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
                {
                    // Closed by Stop, or the caller went away.
                }
            }
        }

        private static void Respond(HttpListenerContext context)
        {
            var request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            int status = 404;
            string text = string.Empty;
            try
            {
                int assets = path.IndexOf("/assets/");
                if (request.HttpMethod == "GET" && assets >= 0)
                {
                    JsonNode asset = _data["assets"][path.Substring(assets + "/assets/".Length)];
                    if (asset != null)
                    {
                        status = 200;
                        text = asset.GetValue<string>();
                    }
                }
                else if (request.HttpMethod == "GET" && path == "/")
                {
                    // The game pings the server's root to see whether it is back (reconnect popup).
                    status = 200;
                    text = "ok";
                }
                else if (request.HttpMethod == "POST" && path.EndsWith("/api.php"))
                {
                    string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    status = 200;
                    text = Api(request.QueryString["message"], request.QueryString["user_id"], HttpUtility.ParseQueryString(body));
                }
            }
            catch (Exception e) when (!(e is HttpListenerException))
            {
                status = 500;
                text = e.ToString();
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 && text.StartsWith("{") ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Every reply carries the result fields that GameServiceResponse reads, the server time
        /// (TimeManager) and the request's message (PlayerManager checks it for "init").
        /// </summary>
        private static string Api(string message, string userID, NameValueCollection form)
        {
            var reply = new JsonObject
            {
                ["result"] = true,
                ["version"] = _data["version"].DeepClone(),
                ["time"] = Now(),
                ["request"] = new JsonObject { ["message"] = message },
            };
            JsonObject user = KnownUser(userID, form["password"]);
            if (message == "get_user_account" && (user != null || string.IsNullOrEmpty(userID)))
            {
                GetUserAccount(reply, user, form["gc_id"]);
            }
            else if (user == null)
            {
                Refuse(reply, "Unknown user or wrong password.");
                // The game reads a player's profile from every account reply: a new player's.
                reply["user_data"] = new JsonObject { ["user_id"] = userID, ["level"] = _data["new_account"]["level"].DeepClone(), ["xp"] = 0, ["flags"] = new JsonObject() };
            }
            else
            {
                if (form["save"] != null)
                {
                    Merge(Save(user), Parse(FromBase64(form["save"])).AsObject());
                    user["last_seen"] = Now();
                }
                Answer(message, reply, user, form);
            }
            File.WriteAllText(_statePath, _state.ToJsonString());
            return reply.ToJsonString();
        }

        private static void Refuse(JsonObject reply, string message)
        {
            reply["result"] = false;
            reply["result_message"] = message;
        }

        #region Accounts

        private static JsonObject KnownUser(string userID, string password)
        {
            var user = string.IsNullOrEmpty(userID) ? null : Obj(_state, "users")[userID] as JsonObject;
            return user != null && (string)user["password"] == password ? user : null;
        }

        /// <summary>
        /// A caller without credentials gets a new account (new_install), or the account its
        /// sign-in id (gc_id) was linked to. A known caller whose sign-in id belongs to another account
        /// is offered that one too (new_user_data), which makes the game open the ProfileSyncPopup.
        /// A caller whose credentials are wrong is refused, as every other message is.
        /// </summary>
        private static void GetUserAccount(JsonObject reply, JsonObject user, string gcID)
        {
            JsonObject linked = null;
            foreach (var pair in Obj(_state, "users"))
            {
                if (!string.IsNullOrEmpty(gcID) && (string)pair.Value["gc_id"] == gcID)
                {
                    linked = pair.Value.AsObject();
                }
            }

            if (user == null)
            {
                if (linked == null)
                {
                    reply["new_install"] = 1;
                }
                user = linked ?? NewUser(gcID);
                reply["new_user"] = user["user_id"].DeepClone();
                reply["new_password"] = user["password"].DeepClone();
            }
            else if (linked != null && linked != user)
            {
                reply["new_user"] = linked["user_id"].DeepClone();
                reply["new_password"] = linked["password"].DeepClone();
                reply["new_user_data"] = UserData(linked);
            }
            else if (!string.IsNullOrEmpty(gcID))
            {
                user["gc_id"] = gcID;
            }
            reply["user_data"] = UserData(user);
        }

        private static JsonObject NewUser(string gcID)
        {
            var users = Obj(_state, "users");
            string id = (1001 + users.Count).ToString();
            var start = _data["new_account"];
            var user = new JsonObject
            {
                ["user_id"] = id,
                ["password"] = Guid.NewGuid().ToString("N"),
                ["name"] = "Islander " + id,
                ["gc_id"] = gcID,
                ["level"] = start["level"].DeepClone(),
                ["last_seen"] = Now(),
                ["save"] = start["save"].DeepClone(),
                ["units"] = start["units"].DeepClone(),
            };
            users[id] = user;
            return user;
        }

        /// <summary>
        /// The player's profile (ServiceUserData). xp is the one the last save carried.
        /// </summary>
        private static JsonObject UserData(JsonObject user)
        {
            return new JsonObject
            {
                ["user_id"] = user["user_id"].DeepClone(),
                ["name"] = user["name"].DeepClone(),
                ["level"] = user["level"].DeepClone(),
                ["xp"] = Num(Save(user)["player"]?["xp"]),
                ["flags"] = new JsonObject(),
            };
        }

        #endregion

        #region JSON

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static JsonObject Save(JsonObject user)
        {
            return Obj(user, "save");
        }

        private static JsonObject Obj(JsonNode parent, string key)
        {
            if (!(parent[key] is JsonObject child))
            {
                child = new JsonObject();
                parent[key] = child;
            }
            return child;
        }

        /// <summary>
        /// A number, or a string holding one; anything else is def.
        /// </summary>
        private static double Num(JsonNode node, double def = 0)
        {
            string text = node is JsonValue ? node.ToJsonString().Trim('"') : null;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : def;
        }

        /// <summary>
        /// Base64 of UTF-8 JSON, as the game sends saves; a '+' that reached the form unescaped reads
        /// as a space.
        /// </summary>
        private static string FromBase64(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text.Replace(' ', '+')));
        }

        private static int Int(string text)
        {
            return int.TryParse(text, out int value) ? value : 0;
        }

        private static string Key(JsonNode entry)
        {
            return entry["id"].ToString();
        }

        private static JsonNode Find(JsonNode list, string id)
        {
            foreach (var entry in list.AsArray())
            {
                if (Key(entry) == id)
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// The entries of a list, or the values of an object (the game writes some lists through
        /// JSONObject.Add on an object), as a new list.
        /// </summary>
        private static JsonArray Values(JsonNode node)
        {
            var values = new JsonArray();
            if (node is JsonArray list)
            {
                foreach (var entry in list)
                {
                    values.Add(entry?.DeepClone());
                }
            }
            else if (node is JsonObject obj)
            {
                foreach (var pair in obj)
                {
                    values.Add(pair.Value?.DeepClone());
                }
            }
            return values;
        }

        /// <summary>
        /// Objects merge key by key at every depth; anything else replaces.
        /// </summary>
        private static void Merge(JsonObject target, JsonObject source)
        {
            foreach (var pair in source)
            {
                if (target[pair.Key] is JsonObject into && pair.Value is JsonObject from)
                {
                    Merge(into, from);
                }
                else
                {
                    target[pair.Key] = pair.Value?.DeepClone();
                }
            }
        }

        /// <summary>
        /// Keys that appear twice are merged (SaveManager's save holds "user_tutorial_data" from both
        /// TutorialManager and QuestManager).
        /// </summary>
        private static JsonNode Parse(string json)
        {
            using (var document = JsonDocument.Parse(json))
            {
                return Node(document.RootElement);
            }
        }

        private static JsonNode Node(JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return JsonNode.Parse(element.GetRawText());
            }
            var node = new JsonObject();
            foreach (var property in element.EnumerateObject())
            {
                Merge(node, new JsonObject { [property.Name] = Node(property.Value) });
            }
            return node;
        }

        #endregion
    }
}
