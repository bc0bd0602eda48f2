// The stand-in for the game's server: answers the paths the game's Api* classes call.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public class GameServer
{
    private const int PageSize = 10;
    private static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private readonly ServerStore store;
    private readonly object gate = new object();
    private HttpListener listener;
    private int active;

    public string BaseUrl { get; }

    public GameServer(int port, string dataDir)
    {
        BaseUrl = "http://127.0.0.1:" + port + "/";
        store = new ServerStore(dataDir);
    }

    public void Start()
    {
        store.Load();
        listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        Task.Run(Loop);
    }

    /// <summary>Finishes the requests under way, then closes once none has come for a moment; a request that comes meanwhile is refused.</summary>
    public void Stop()
    {
        HttpListener l = listener;
        listener = null;
        do
        {
            SpinWait.SpinUntil(() => Volatile.Read(ref active) == 0, 5000);
        }
        while (SpinWait.SpinUntil(() => Volatile.Read(ref active) != 0, 200));
        l?.Close();
    }

    private async Task Loop()
    {
        try
        {
            HttpListener l = listener;
            while (true)
            {
                HttpListenerContext context = await l.GetContextAsync();
                Interlocked.Increment(ref active);
                _ = Task.Run(() => Handle(context));
            }
        }
        catch (Exception)
        {
        }
    }

    private void Handle(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            if (listener == null)
            {
                Send(response, 503, Envelope(1, "server stopping", null));
                return;
            }
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            if (path.StartsWith("files/") && request.HttpMethod == "GET")
            {
                ServeFile(response, path.Substring(6));
                return;
            }
            JsonNode data;
            lock (gate)
            {
                data = Route(path, request.HttpMethod, request.QueryString, request.ContentType, body.ToArray());
            }
            Send(response, 200, Envelope(0, "ok", data));
        }
        catch (RequestError e)
        {
            Send(response, e.Status, Envelope(1, e.Message, null));
        }
        catch (Exception e)
        {
            Send(response, 200, Envelope(1, e.Message, null));
        }
        finally
        {
            Interlocked.Decrement(ref active);
        }
    }

    private JsonNode Route(string path, string method, NameValueCollection q, string contentType, byte[] body)
    {
        bool post = method == "POST";
        switch (path)
        {
            case "user/login":
                return post ? Login(body) : throw new RequestError("POST expected");
            case "level/upload":
                return post ? Upload(contentType, body) : throw new RequestError("POST expected");
            case "level/lists":
                return Feed(q);
            case "api/userLevelLists":
                return ListPage(store.NewestFirst(), Page(q), 0);
            case "level/localLists":
                return LocalLists(q["id"]);
            case "level/dailyLists":
                return Daily();
            case "level/details":
                return Details(FindLevel(q["id"]));
            case "counter/upload":
                return Counter(FindLevel(q["id"]), q["type"]);
            case "user/match":
                return Match();
            default:
                throw new RequestError("unknown path", 404);
        }
    }

    private JsonNode Login(byte[] body)
    {
        JsonElement root = ParseJson(Encoding.UTF8.GetString(body)) ?? default;
        if (root.ValueKind != JsonValueKind.Object)
        {
            throw new RequestError("bad request: body is not a JSON object");
        }
        int authType = int.TryParse(Field(root, "authType"), out int a) ? a : 0;
        string uniqId = Field(root, "uniqId") ?? "";
        UserRecord user = uniqId == "" ? null : store.Users.FirstOrDefault(u => u.AuthType == authType && u.UniqId == uniqId);
        if (user == null)
        {
            user = new UserRecord { Id = ServerStore.NextId(store.Users.Select(u => u.Id), 100), AuthType = authType, UniqId = uniqId };
            store.Users.Add(user);
        }
        user.FirstName = Field(root, "firstName") ?? user.FirstName ?? "";
        user.LastName = Field(root, "lastName") ?? user.LastName ?? "";
        user.ProfileUrl = Field(root, "profileUrl") ?? user.ProfileUrl ?? "";
        user.Email = Field(root, "email") ?? user.Email ?? "";
        string name = (user.FirstName + " " + user.LastName).Trim();
        user.Nick = name != "" ? name : "Guest " + user.Id;
        store.Save();
        return UserNode(user.Id);
    }

    private JsonNode Upload(string contentType, byte[] body)
    {
        string boundary = Multipart.Boundary(contentType);
        if (boundary == null)
        {
            throw new RequestError("bad request: multipart/form-data expected");
        }
        Dictionary<string, MultipartPart> form = Multipart.Parse(body, boundary);
        string userId = Text(form, "userId");
        if (string.IsNullOrEmpty(userId))
        {
            throw new RequestError("bad request: userId missing");
        }
        foreach (string name in new[] { "file1", "file2" })
        {
            if (!form.ContainsKey(name) || form[name].Data.Length == 0)
            {
                throw new RequestError("bad request: " + name + " missing");
            }
        }
        string ext = Text(form, "ext");
        if (ParseJson(ext)?.ValueKind != JsonValueKind.Array)
        {
            throw new RequestError("bad request: ext is not a JSON array");
        }
        var level = new LevelRecord
        {
            Id = ServerStore.NextId(store.Levels.Select(l => l.Id), 1000),
            AuthorId = userId,
            Picture1 = "1" + PictureExtension(form["file1"]),
            Picture2 = "2" + PictureExtension(form["file2"]),
            Ext = ext,
            Status = int.TryParse(Text(form, "status"), out int s) ? s : 0,
            Created = DateTime.UtcNow.ToString("o")
        };
        string dir = store.PictureDir(level.Id);
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, level.Picture1), form["file1"].Data);
        File.WriteAllBytes(Path.Combine(dir, level.Picture2), form["file2"].Data);
        store.Levels.Add(level);
        store.Save();
        return new JsonObject { ["levelId"] = level.Id };
    }

    private JsonNode Feed(NameValueCollection q)
    {
        string type = q["type"];
        int sortType = int.TryParse(q["sortType"], out int st) ? st : 0;
        List<LevelRecord> levels = store.NewestFirst();
        if (type == "2")
        {
            levels = levels.Where(l => l.AuthorId == q["userId"]).ToList();
        }
        else if (type != "1")
        {
            throw new RequestError("bad request: unknown type");
        }
        else if (sortType == 1)
        {
            levels = levels.OrderByDescending(l => l.PlayCount).ToList();
        }
        return ListPage(levels, Page(q), sortType);
    }

    private JsonNode LocalLists(string ids)
    {
        var levels = (ids ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(id => store.FindLevel(id)).Where(l => l != null).ToList();
        return new JsonObject { ["pageCount"] = 1, ["sortType"] = 0, ["lists"] = Items(levels) };
    }

    private JsonNode Daily()
    {
        List<LevelRecord> all = store.Levels.OrderBy(l => long.Parse(l.Id)).ToList();
        var chain = new List<LevelRecord>();
        if (all.Count > 0)
        {
            int day = (int)(DateTime.UtcNow.Date - DateTime.UnixEpoch).TotalDays;
            for (int i = 0; i < Math.Min(3, all.Count); i++)
            {
                chain.Add(all[(day + i) % all.Count]);
            }
        }
        return new JsonObject
        {
            ["levelId"] = chain.Count > 0 ? chain[0].Id : "",
            ["pageCount"] = 1,
            ["lists"] = Items(chain)
        };
    }

    private JsonNode Details(LevelRecord level)
    {
        return new JsonObject
        {
            ["levelId"] = level.Id,
            ["pictures"] = new JsonArray(FileUrl(level, level.Picture1), FileUrl(level, level.Picture2)),
            ["ext"] = JsonNode.Parse(level.Ext),
            ["user"] = UserNode(level.AuthorId),
            ["likeCount"] = level.LikeCount,
            ["playCount"] = level.PlayCount
        };
    }

    private JsonNode Counter(LevelRecord level, string type)
    {
        if (type == "1")
        {
            level.PlayCount++;
        }
        else if (type == "2")
        {
            level.LikeCount++;
        }
        else
        {
            throw new RequestError("bad request: unknown counter type");
        }
        store.Save();
        return new JsonObject { ["likeCount"] = level.LikeCount, ["playCount"] = level.PlayCount };
    }

    // The staff accounts' user ids, which the game reads as its upload users.
    private JsonNode Match()
    {
        var lists = new JsonArray();
        foreach (string id in store.StaffIds())
        {
            lists.Add(id);
        }
        return new JsonObject { ["total"] = lists.Count, ["lists"] = lists };
    }

    private JsonNode ListPage(List<LevelRecord> levels, int page, int sortType)
    {
        int pageCount = Math.Max(1, (levels.Count + PageSize - 1) / PageSize);
        return new JsonObject
        {
            ["pageCount"] = pageCount,
            ["sortType"] = sortType,
            ["lists"] = Items(levels.Skip((page - 1) * PageSize).Take(PageSize))
        };
    }

    private JsonArray Items(IEnumerable<LevelRecord> levels)
    {
        var items = new JsonArray();
        foreach (LevelRecord l in levels)
        {
            items.Add(new JsonObject
            {
                ["level"] = new JsonObject
                {
                    ["levelId"] = l.Id,
                    ["previewUrl"] = FileUrl(l, l.Picture1),
                    ["likeCount"] = l.LikeCount,
                    ["playCount"] = l.PlayCount
                },
                ["user"] = UserNode(l.AuthorId)
            });
        }
        return items;
    }

    private JsonObject UserNode(string userId)
    {
        UserRecord user = store.FindUser(userId);
        string nick = user != null ? user.Nick : (int.TryParse(userId, out int n) && n >= 1 && n <= 99 ? "Staff " : "User ") + userId;
        return new JsonObject { ["userId"] = userId, ["userNick"] = nick, ["profileUrl"] = user?.ProfileUrl ?? "" };
    }

    private void ServeFile(HttpListenerResponse response, string rest)
    {
        string[] parts = rest.Split('/');
        LevelRecord level;
        lock (gate)
        {
            level = parts.Length == 2 ? store.FindLevel(parts[0]) : null;
        }
        if (level == null || (parts[1] != level.Picture1 && parts[1] != level.Picture2))
        {
            Send(response, 404, Envelope(1, "file not found", null));
            return;
        }
        byte[] bytes = File.ReadAllBytes(Path.Combine(store.PictureDir(level.Id), parts[1]));
        string ext = Path.GetExtension(parts[1]);
        response.ContentType = ext == ".png" ? "image/png" : ext == ".jpg" || ext == ".jpeg" || ext == ".jpe" ? "image/jpeg" : "application/octet-stream";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    private LevelRecord FindLevel(string id)
    {
        return store.FindLevel(id ?? "") ?? throw new RequestError("level not found");
    }

    private string FileUrl(LevelRecord level, string name)
    {
        return BaseUrl + "files/" + level.Id + "/" + name;
    }

    private static int Page(NameValueCollection q)
    {
        return int.TryParse(q["page"], out int page) && page > 1 ? page : 1;
    }

    private static string PictureExtension(MultipartPart part)
    {
        string ext = Path.GetExtension(part.FileName ?? "").ToLowerInvariant();
        if (Regex.IsMatch(ext, "^\\.[a-z0-9]{1,5}$"))
        {
            return ext;
        }
        return part.ContentType.ToLowerInvariant() == "image/png" ? ".png" : ".jpg";
    }

    private static string Text(Dictionary<string, MultipartPart> form, string name)
    {
        return form.TryGetValue(name, out MultipartPart part) ? Encoding.UTF8.GetString(part.Data) : null;
    }

    private static JsonElement? ParseJson(string text)
    {
        try
        {
            return JsonDocument.Parse(text ?? "").RootElement;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static string Field(JsonElement root, string name)
    {
        if (!root.TryGetProperty(name, out JsonElement value))
        {
            return null;
        }
        return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ValueKind == JsonValueKind.Number ? value.GetRawText() : null;
    }

    private static JsonObject Envelope(int code, string msg, JsonNode data)
    {
        return new JsonObject { ["code"] = code, ["msg"] = msg, ["data"] = data };
    }

    private static void Send(HttpListenerResponse response, int status, JsonObject envelope)
    {
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToJsonString(JsonOut));
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
        catch (Exception)
        {
            response.Abort();
        }
    }

    private class RequestError : Exception
    {
        public int Status { get; }

        public RequestError(string message, int status = 200) : base(message)
        {
            Status = status;
        }
    }
}
