using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The online tests' base: the server stand-in started in process, levels put on it through its
/// own upload endpoint, and sign-in through the game's UserLogin.
/// </summary>
public abstract class OnlineTest : GameTest
{
    // A 4x3 PNG.
    protected static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGP4z8AARww4OQD1MQv1NXv7ggAAAABJRU5ErkJggg==");

    protected static readonly HttpClient http = new HttpClient();
    protected readonly GameServer server;

    /// <summary>The game starts at Home, which makes the persistent services.</summary>
    protected OnlineTest()
    {
        server = StartServer();
        LoginHelper.UploadUserIDs.Clear();
        Load("Home");
    }

    /// <summary>Uploads a level with one difference as the given user; returns its id.</summary>
    protected string Upload(string userId)
    {
        var form = new MultipartFormDataContent();
        form.Add(new StringContent(userId), "userId");
        form.Add(new ByteArrayContent(Png), "file1", "a.png");
        form.Add(new ByteArrayContent(Png), "file2", "b.png");
        form.Add(new StringContent("[{\"x1\":100,\"y1\":120,\"x2\":100,\"y2\":120}]"), "ext");
        string body = http.PostAsync(server.BaseUrl + "level/upload", form).Result.Content.ReadAsStringAsync().Result;
        return (string)JsonNode.Parse(body)["data"]["levelId"];
    }

    protected JsonNode Details(string levelId)
    {
        return JsonNode.Parse(http.GetStringAsync(server.BaseUrl + "level/details?id=" + levelId).Result)["data"];
    }

    /// <summary>Signs in through the game's UserLogin, as the login dialog does.</summary>
    protected UserInfo LogIn(AuthType authType = AuthType.Guest)
    {
        UserLogin.Instantiate(new GameObject("login").transform).Login(authType);
        WaitFor(() => LoginHelper.IsLoggedIn());
        return LoginHelper.GetLoginUserInfo();
    }

    /// <summary>The feed cells on screen, by level id.</summary>
    protected static PhotoFeedCell Cell(string levelId)
    {
        return UnityEngine.Object.FindObjectsOfType<PhotoFeedCell>()
            .FirstOrDefault(c => Field<PhotoFeedModel>(c, "feedModel").LevelID == levelId);
    }
}
