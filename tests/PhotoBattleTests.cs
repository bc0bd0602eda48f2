/*
 * Plays player-made levels end to end against a server each test starts. OnlineLevelTest uploads a
 * level as a multipart form with two pictures and two difference points, opens it from the Home
 * feed, waits for a new PhotoBattleController and wins by tapping the upper picture at the same
 * points. The helpers depend on the shared Diffs array. The upload marks those coordinates and
 * FindAll taps them, so changing one entry changes both. The tests then check end dialogs, scene
 * names, server counters, the saved history file and share text.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>What the tests of player-made levels share: pictures, the server's answers, taps.</summary>
public abstract class OnlineLevelTest : GameTest
{
    // A 40x30 PNG.
    protected static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAACgAAAAeCAIAAADRv8uKAAAAKUlEQVR4nO3NoQ0AAAwCMP5/ensBh2lS31wysVnFYrFYLBaLxWKxWFx5Pp2rjeB5c/4AAAAASUVORK5CYII=");

    /// <summary>
    /// TapPicture reads each entry as an offset from the picture's centre. UploadLevel sends the
    /// same values, so the uploaded differences and the winning taps stay in step.
    /// </summary>
    protected static readonly Vector2[] Diffs = { new Vector2(100f, 50f), new Vector2(-200f, -80f) };

    /// <summary>
    /// Blocks on .Result, so the request completes before the parsed JSON is returned. Callers then
    /// index into ["data"].
    /// </summary>
    protected static JSONNode ServerGet(string path)
    {
        using (var http = new HttpClient())
        {
            return JSON.Parse(http.GetStringAsync(HttpClientBuilder.BaseUrl + path).Result);
        }
    }

    /// <summary>Puts a player's level with the two differences on the server, as another device would.</summary>
    protected static string UploadLevel()
    {
        // Each difference goes up as a box with zero size: x1 equals x2 and y1 equals y2.
        var ext = new JSONArray();
        foreach (Vector2 d in Diffs)
        {
            var item = new JSONObject();
            item["x1"] = d.x;
            item["y1"] = d.y;
            item["x2"] = d.x;
            item["y2"] = d.y;
            ext.Add(item);
        }
        using (var http = new HttpClient())
        using (var form = new MultipartFormDataContent())
        {
            // J47 expects this id in the banner, as "User 100'S LEVEL".
            form.Add(new StringContent("100"), "userId");
            // The same bytes serve as both pictures.
            form.Add(new ByteArrayContent(Png), "file1", "a.png");
            form.Add(new ByteArrayContent(Png), "file2", "b.png");
            form.Add(new StringContent(ext.ToString()), "ext");
            // Waits on both the post and the body read. The answer must carry data.levelId, which
            // the JSONNode converts to a string on return.
            string answer = http.PostAsync(HttpClientBuilder.BaseUrl + "level/upload", form).Result.Content.ReadAsStringAsync().Result;
            return JSON.Parse(answer)["data"]["levelId"];
        }
    }

    /// <summary>Opens the online feed from Home, taps the level's cell and waits out the countdown.</summary>
    protected void PlayFromFeed(string levelId)
    {
        Load("Home");
        Live<HomeController>().OnPhotoBattleClick();
        PhotoFeedCell cell = null;
        // Polls until a feed cell whose private feedModel holds this level id exists. The lambda
        // stores the match in cell for use after the wait, and cells for other uploads are
        // skipped.
        WaitFor(() => (cell = UnityEngine.Object.FindObjectsOfType<PhotoFeedCell>()
            .FirstOrDefault(c => Field<PhotoFeedModel>(c, "feedModel").LevelID == levelId)) != null);
        cell.OnClick();
        // Passing null means any live controller ends the wait.
        WaitForLevel(null);
    }

    protected void WaitForLevel(PhotoBattleController previous)
    {
        // Requiring a controller other than previous keeps Next or Retry from returning while the
        // old level's controller is still found.
        WaitFor(() => Live<PhotoBattleController>() != null && Live<PhotoBattleController>() != previous);
        // Runs five seconds of frames, which covers the countdown before taps count.
        FrameLoop.Run(5f);
    }

    protected static PhotoPictureArea UpPicture()
    {
        // Looked up on each call rather than kept, because a following level brings a new picture
        // area.
        return Field<PhotoPictureArea>(Live<PhotoGameArea>(), "upPicArea");
    }

    /// <summary>Taps the picture at a point measured from its centre.</summary>
    protected static void TapPicture(PhotoPictureArea area, Vector2 fromCentre)
    {
        RectTransform rect = area.rawImage.rectTransform;
        // Turns a centre offset into a local point for the rect's pivot by adding (0.5 - pivot)
        // times the size. With pivot (0,0) and a 400x300 rect, offset (100,50) becomes (300,200).
        // A centred pivot leaves it unchanged. TransformPoint then maps it to world space.
        Vector2 at = rect.TransformPoint(fromCentre + new Vector2((0.5f - rect.pivot.x) * rect.rect.width, (0.5f - rect.pivot.y) * rect.rect.height));
        // The event goes straight to the area's OnPointerClick without a raycast, with press and
        // release at the same point.
        area.OnPointerClick(new PointerEventData(EventSystem.current) { position = at, pressPosition = at });
    }

    protected static void FindAll()
    {
        foreach (Vector2 d in Diffs)
        {
            TapPicture(UpPicture(), d);
            FrameLoop.Run(1f);
        }
        // Extra frames before callers look for the end dialog.
        FrameLoop.Run(5f);
    }

    protected static object Call(object target, string method, params object[] args)
    {
        // Walks from the runtime type up through each base type. Because of DeclaredOnly, each
        // level is searched on its own, so non-public methods of base classes are reached.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            // Matches on name and argument count only, ignoring parameter types. Among overloads
            // with the same count, the first one found wins.
            MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m != null)
            {
                return m.Invoke(target, args);
            }
        }
        // Reached only when no type in the chain has a match.
        throw new MissingMethodException(target.GetType().Name, method);
    }
}

public class PhotoBattleTests : OnlineLevelTest
{
    [Fact]
    public void J47_PlayAPlayerMadeLevel()
    {
        StartServer();
        // The uploader id set in UploadLevel appears in the banner checked below.
        string id = UploadLevel();
        PlayFromFeed(id);

        Assert.Equal("YOU ARE PLAYING User 100'S LEVEL", Field<Text>(Live<PhotoBattleController>(), "avatarInfo").text);
        FindAll();

        Assert.NotNull(Live<PhotoBattleWinDialog>());
        // One full play from the feed must raise the server's play count to 1.
        Assert.Equal(1, ServerGet("level/details?id=" + id)["data"]["playCount"].AsInt);
        Assert.Contains(id, File.ReadAllText(Path.Combine(dataPath, "UserFav", "history")));
        AssertNoErrors();
    }

    [Fact]
    public void J48_AWinLeadsToTheNextLevelOfTheList()
    {
        StartServer();
        // Uploaded first but played second: Next from the later upload is expected to lead to this
        // one.
        string second = UploadLevel();
        PlayFromFeed(UploadLevel());
        FindAll();

        // Kept so WaitForLevel waits for a different controller.
        PhotoBattleController first = Live<PhotoBattleController>();
        Live<PhotoBattleWinDialog>().OnNextClick();
        WaitForLevel(first);

        Assert.Equal(second, SceneNavigator.feedModel.LevelID);
        FindAll();
        // The feed's last level leads back to the feed.
        Live<PhotoBattleWinDialog>().OnNextClick();
        FrameLoop.Run(1f);
        // Next on the last level of the feed must land in BattleMain.
        Assert.NotNull(Live<BattleMainController>());
        AssertNoErrors();
    }

    [Fact]
    public void J48_AFailOffersARetryOfTheSameLevel()
    {
        StartServer();
        PlayFromFeed(UploadLevel());
        PhotoBattleController first = Live<PhotoBattleController>();
        // Each wrong tap takes 15 of the level's 60 seconds.
        for (int i = 0; i < 4; i++)
        {
            // The offset (400,300) lies away from both Diffs points, so each tap misses. Four
            // misses 0.2 s apart, then two seconds, bring up the fail dialog.
            TapPicture(UpPicture(), new Vector2(400f, 300f));
            FrameLoop.Run(0.2f);
        }
        FrameLoop.Run(2f);

        Live<PhotoBattleFailDialog>().OnRetryClick();
        WaitForLevel(first);
        FindAll();

        Assert.NotNull(Live<PhotoBattleWinDialog>());
        AssertNoErrors();
    }

    [Theory]
    [InlineData(false, "BattleMain")]
    [InlineData(true, "OnlineReview")]
    public void BackFromAnEndedLevelGoesToItsList(bool review, string list)
    {
        StartServer();
        PlayFromFeed(UploadLevel());
        FindAll();
        // A static flag; the finally block resets it so later tests never inherit review mode.
        OnlineGameManager.isReview = review;
        try
        {
            Live<PhotoBattleWinDialog>().OnBackClick();
            FrameLoop.Run(1f);
        }
        finally
        {
            OnlineGameManager.isReview = false;
        }

        Assert.Equal(list, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J49_PauseFeedbackAndHintInAnOnlineLevel()
    {
        StartServer();
        string id = UploadLevel();
        PlayFromFeed(id);
        var controller = Live<PhotoBattleController>();

        // Goes through Call, which also reaches non-public methods.
        Call(controller, "OnPauseClick");
        FrameLoop.Run(1f);
        var pause = Live<PauseDialog>();
        Assert.Equal(GameMode.Battle, Field<PauseDialogContext>(pause, "dialogContext").GameMode);
        // Invokes the button's onClick directly.
        Field<Button>(pause, "btnFeedback").onClick.Invoke();
        FrameLoop.Run(1f);
        Assert.Equal(id, Field<PreferDialogContext>(Live<PreferDialog>(), "dialogContext").LevelId);
        Live<PreferDialog>().OnLikeClick();
        FrameLoop.Run(1f);

        controller.OnHintClick();
        FrameLoop.Run(1f);
        // A single hint click uses the only free hint.
        Assert.Equal(0, UserStrategy.GetFreeHint());
        Assert.NotNull(Live<HintMagnifier>());
        AssertNoErrors();
    }

    [Fact]
    public void AHintAskedAsAChallengeLevelEndsLeavesHintsForTheNextLevel()
    {
        StartServer();
        UploadLevel();
        // Two uploads give the challenge a level to move on to.
        UploadLevel();
        Load("Home");
        Load("BattleMain");
        Live<BattleMainController>().OnChallengeClick();
        WaitForLevel(null);
        PhotoBattleController controller = Live<PhotoBattleController>();
        PhotoPictureArea first = UpPicture();
        foreach (Vector2 d in Diffs)
        {
            // No frames run between taps, so the hint click lands as the level ends.
            TapPicture(first, d);
        }
        controller.OnHintClick();
        FrameLoop.Run(5f);
        // A different picture area shows the next level loaded, yet the same controller must still
        // serve a hint.
        Assert.NotSame(first, UpPicture());

        controller.OnHintClick();
        FrameLoop.Run(1f);
        Assert.NotNull(Live<HintMagnifier>());
        AssertNoErrors();
    }

    [Fact]
    public void J54_TheShareTextCarriesTheLevelsLink()
    {
        StartServer();
        string id = UploadLevel();
        PlayFromFeed(id);
        FindAll();

        Live<PhotoBattleWinDialog>().OnShareClick();
        FrameLoop.Run(1f);

        Assert.EndsWith("/share/level/" + id, DeepLink.MakeShareContent(SceneNavigator.feedModel.LevelID).Content);
        AssertNoErrors();
    }

    [Fact]
    public void ALevelsLoadingEndsWithBothPicturesInPlace()
    {
        StartServer();
        string id = UploadLevel();
        Load("Home");
        Texture[] pictures = null;

        // The callback copies the textures once loading ends, and WaitFor polls until it has run.
        SceneNavigator.GotoPhotoBattle(id, Live<HomeController>(), () => pictures = OnlineGameManager.Instance.GetLevelResConfig().Textures.ToArray());
        WaitFor(() => pictures != null);

        Assert.All(pictures, Assert.NotNull);
    }

    [Fact]
    public void J55_ALinkOpensItsLevel()
    {
        StartServer();
        string id = UploadLevel();
        Load("Home");

        // Opens the level from its id alone, the way a link would.
        DeepLink.Instance.OpenLevel(id);
        WaitForLevel(null);
        FindAll();

        Assert.NotNull(Live<PhotoBattleWinDialog>());
        AssertNoErrors();
    }
}
