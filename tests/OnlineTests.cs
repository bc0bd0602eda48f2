/*
 * Exercises the online side (feed, sign-in, profile, review, daily challenge and DownloadManager)
 * against the in-process server that the OnlineTest base starts for each test after loading Home.
 * Levels reach the server through Upload or through the game's own ApiUploadLevel, and screens are
 * driven by calling their click handlers, then waiting with WaitFor until asynchronous requests
 * land. Lists are found with List<T>, which also sees inactive objects, and count as loaded by
 * their feedModels count. Tests that need the server back after stopping it start a second one
 * with Restart on the same port and data folder and stop it in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : OnlineTest
{
    private static BattleMainController Main
    {
        get { return Live<BattleMainController>(); }
    }

    /// <summary>
    /// FindObjectsOfTypeAll also sees lists on inactive tabs; Single fails the test if there is
    /// none or more than one.
    /// </summary>
    private static T List<T>() where T : BasePhotoList
    {
        return Resources.FindObjectsOfTypeAll<T>().Single();
    }

    private static bool Loaded(BasePhotoList list, int count)
    {
        // feedModels is null before the first answer arrives, so this stays false until a load
        // ends with exactly count levels.
        return list.feedModels != null && list.feedModels.Count == count;
    }

    // J51
    [Theory]
    [InlineData(AuthType.Guest)]
    [InlineData(AuthType.Facebook)]
    public void LoggingInFromTheFeedSavesTheServersUserAndOpensTheProfile(AuthType authType)
    {
        // Sets the name the Facebook sign-in reports here; the Facebook row expects it as the
        // user's name.
        System.Environment.SetEnvironmentVariable("FACEBOOK_USER", "Ada Lovelace");
        Load("BattleMain");
        Live<FeedsTopBar>().OnUserInfoBtnClick();
        FrameLoop.Run(0.5f);
        if (authType == AuthType.Facebook)
        {
            Live<UserLoginDialog>().OnFacebookBtnClick();
        }
        else
        {
            Live<UserLoginDialog>().OnGuestBtnClick();
        }
        // Sign-in is asynchronous, so the test waits for it before reading the saved user.
        WaitFor(() => LoginHelper.IsLoggedIn());
        FrameLoop.Run(1f);

        UserInfo user = LoginHelper.GetLoginUserInfo();
        Assert.Equal(authType, user.AuthType);
        // A guest is named with the word Guest followed by the server's user id.
        Assert.Equal(authType == AuthType.Guest ? "Guest " + user.Id : "Ada Lovelace", user.Name);
        Assert.Null(Live<UserLoginDialog>());
        // After sign-in the profile bar replaces the photo list bar.
        Assert.True(Field<Canvas>(Main, "userListBar").gameObject.activeSelf);
        Assert.False(Field<Canvas>(Main, "photoListBar").gameObject.activeSelf);
        AssertNoErrors();
    }

    private void FailLogin()
    {
        // With the server stopped, the guest sign-in gets no answer and ends in the error dialog.
        server.Stop();
        Load("BattleMain");
        Live<FeedsTopBar>().OnUserInfoBtnClick();
        FrameLoop.Run(0.5f);
        Live<UserLoginDialog>().OnGuestBtnClick();
        WaitFor(() => Live<ErrorMsgDialog>() != null);
        FrameLoop.Run(1f);
    }

    [Fact]
    public void ALoginTheServerCannotAnswerShowsAnErrorAndStaysLoggedOut()
    {
        FailLogin();

        Assert.False(LoginHelper.IsLoggedIn());
        Assert.Null(Live<UserLoginDialog>());
        Assert.Null(Live<LoadingDialog2>());
        // The feed stays shown, and neither the login nor the loading dialog is left open.
        Assert.True(Field<Canvas>(Main, "photoListBar").gameObject.activeSelf);
    }

    // J63
    [Fact]
    public void BackClosesTheErrorThatOpenedWhileTheLoadingDialogClosed()
    {
        FailLogin();
        // Escape acts as the back key and closes the error dialog without leaving BattleMain.
        Input.PressKey(KeyCode.Escape);
        FrameLoop.Run(1f);

        Assert.Null(Live<ErrorMsgDialog>());
        Assert.Equal("BattleMain", Scene);
    }

    [Fact]
    public void FacebookSignsInToTheSameServerUserAgain()
    {
        // The same Facebook identity maps to the same server user after logging out, while a guest
        // gets a different one.
        string first = LogIn(AuthType.Facebook).Id;
        LoginHelper.Logout(new GameObject());
        Assert.False(LoginHelper.IsLoggedIn());

        Assert.Equal(first, LogIn(AuthType.Facebook).Id);
        LoginHelper.Logout(new GameObject());
        Assert.NotEqual(first, LogIn(AuthType.Guest).Id);
    }

    // J53
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LoggingOutFromTheProfileGoesBackToTheFeed(bool fromDialog)
    {
        // Signs in first so the profile opens on a user.
        UserInfo user = LogIn();
        Load("BattleMain");
        Live<FeedsTopBar>().OnUserInfoBtnClick();
        FrameLoop.Run(0.5f);
        UserInfoTopBar topBar = Live<UserInfoTopBar>();
        topBar.OnAvatarClick();
        FrameLoop.Run(0.5f);
        Assert.Equal(user.Name, Field<Text>(Live<UserInfoDialog>(), "userName").text);

        if (fromDialog)
        {
            Live<UserInfoDialog>().OnLogoutClick();
        }
        else
        {
            topBar.OnLogoutClick();
        }
        // Either logout button clears the login and brings back the feed bar.
        FrameLoop.Run(1.5f);

        Assert.False(LoginHelper.IsLoggedIn());
        Assert.True(Field<Canvas>(Main, "photoListBar").gameObject.activeSelf);
        AssertNoErrors();
    }

    // J46
    [Fact]
    public void TheFeedShowsTheNewestLevelsAndLoadsTheNextPageNearTheEnd()
    {
        // Twelve levels uploaded oldest first; the first page holds 10, newest first.
        List<string> ids = Enumerable.Range(0, 12).Select(i => Upload("1")).ToList();
        Load("BattleMain");
        PhotoLevelList feed = List<PhotoLevelList>();
        WaitFor(() => Loaded(feed, 10));
        FrameLoop.Run(0.1f);

        Assert.Equal(ids[11], feed.feedModels[0].LevelID);
        // The newest level carries the hot tag.
        Assert.True(Cell(ids[11]).hotTag.activeSelf);
        RawImage preview = Cell(ids[11]).previewImage.GetComponent<RawImage>();
        // The preview loads the uploaded 4-pixel-wide PNG.
        WaitFor(() => preview.texture != null && preview.texture.width == 4);
        // 12 levels at 10 per page make 2 pages.
        Assert.Equal(2, feed.totalPages);

        // Scrolling near the end and reporting the change loads page 2, after which the oldest
        // level sits last.
        feed.scrollRect.content.anchoredPosition = new Vector2(0, 2000);
        feed.OnValueChanged(Vector2.zero);
        WaitFor(() => Loaded(feed, 12));

        Assert.Equal(ids[0], feed.feedModels[11].LevelID);
        AssertNoErrors();
    }

    [Fact]
    public void TheKeptFeedShowsWithoutTheServerAndPullToRefreshAsksAgain()
    {
        string old = Upload("1");
        Load("BattleMain");
        WaitFor(() => Loaded(List<PhotoLevelList>(), 1));
        // The feed answer has been kept, so BattleMain still shows it after the server stops.
        server.Stop();

        Load("BattleMain");
        PhotoLevelList feed = List<PhotoLevelList>();
        Assert.Equal(old, feed.feedModels.Single().LevelID);

        GameServer again = Restart();
        try
        {
            string fresh = Upload("1");
            // Pulling down past the top and ending the drag refreshes; the fresh level comes
            // first, and the scroll view is enabled again once it arrives.
            feed.scrollRect.content.anchoredPosition = new Vector2(0, -300);
            feed.OnEndDrag(null);
            WaitFor(() => Loaded(feed, 2));

            Assert.Equal(fresh, feed.feedModels[0].LevelID);
            Assert.True(feed.scrollRect.enabled);
        }
        finally
        {
            again.Stop();
        }
        AssertNoErrors();
    }

    [Fact]
    public void PullToRefreshFillsAFeedThatWasEmptyAndReusesItsCells()
    {
        Load("BattleMain");
        PhotoLevelList feed = List<PhotoLevelList>();
        GameObject hint = Field<GameObject>(feed, "nullHint");
        // An empty feed hides its spinner and shows the empty hint.
        WaitFor(() => !feed.loading.gameObject.activeSelf && hint.activeSelf);

        Upload("1");
        // Two pulls, each waiting for its refresh to end; exactly one cell besides the prefab
        // afterwards shows that the second fill reused the first cell.
        for (int pull = 0; pull < 2; pull++)
        {
            feed.scrollRect.content.anchoredPosition = new Vector2(0, -300);
            feed.OnEndDrag(null);
            WaitFor(() => feed.scrollRect.enabled && Loaded(feed, 1));
            FrameLoop.Run(0.1f);
        }

        Assert.False(hint.activeSelf);
        Assert.Single(Resources.FindObjectsOfTypeAll<PhotoFeedCell>(), c => c != feed.cellPrefab);
    }

    [Fact]
    public void AKeptFeedOlderThan15MinutesIsAskedForAgain()
    {
        Upload("1");
        Load("BattleMain");
        WaitFor(() => Loaded(List<PhotoLevelList>(), 1));
        string fresh = Upload("1");
        foreach (string kept in Directory.GetFiles(Path.Combine(dataPath, "HttpCache")))
        {
            // 901 s is one second past 15 minutes, so every kept answer counts as stale.
            File.SetLastWriteTimeUtc(kept, System.DateTime.UtcNow.AddSeconds(-901));
        }

        Load("BattleMain");
        PhotoLevelList feed = List<PhotoLevelList>();
        WaitFor(() => Loaded(feed, 2));

        Assert.Equal(fresh, feed.feedModels[0].LevelID);
    }

    [Fact]
    public void TheFeedOffersARetryWhileTheServerIsDown()
    {
        string id = Upload("1");
        server.Stop();
        Load("BattleMain");
        PhotoLevelList feed = List<PhotoLevelList>();
        // While the server is down the feed shows its retry button.
        WaitFor(() => feed.retryBtn.gameObject.activeSelf);

        GameServer again = Restart();
        try
        {
            feed.retryBtn.onClick.Invoke();
            WaitFor(() => Loaded(feed, 1));
        }
        finally
        {
            again.Stop();
        }
        Assert.Equal(id, feed.feedModels[0].LevelID);
        Assert.False(feed.retryBtn.gameObject.activeSelf);
    }

    // J52
    [Fact]
    public void TheProfileListsMyPostsAndTheLevelsIPlayed()
    {
        LogIn();
        // Uploaded while signed in, so the level belongs to this user's posts.
        string mine = UploadThroughTheGame();
        string played = Upload("1");
        // Recorded on the device as played, which the history tab lists.
        UserFav.Instance.SavePlayHistory(played);
        Load("BattleMain");
        Live<FeedsTopBar>().OnUserInfoBtnClick();
        UserPostsList posts = List<UserPostsList>();
        WaitFor(() => Loaded(posts, 1));
        Assert.Equal(mine, posts.feedModels[0].LevelID);

        Field<Button>(Live<UserInfoBar>(), "historyBtn").onClick.Invoke();
        UserPlayHistoryList history = List<UserPlayHistoryList>();
        WaitFor(() => Loaded(history, 1));

        Assert.Equal(played, history.feedModels[0].LevelID);
        // Switching to history hides the posts list.
        Assert.False(posts.gameObject.activeSelf);
        AssertNoErrors();
    }

    private string UploadThroughTheGame()
    {
        // The test pictures are written under dataPath; the second gets a .jpg name but holds the
        // same PNG bytes.
        string pic1 = Path.Combine(dataPath, "pic1.png");
        string pic2 = Path.Combine(dataPath, "pic2.jpg");
        File.WriteAllBytes(pic1, Png);
        File.WriteAllBytes(pic2, Png);
        // Builds the same single difference that Upload sends, here as SimpleJSON for
        // ApiUploadLevel.
        var item = new SimpleJSON.JSONObject();
        item.Add("x1", 100);
        item.Add("y1", 120);
        item.Add("x2", 100);
        item.Add("y2", 120);
        var ext = new SimpleJSON.JSONArray();
        ext.Add(item);
        var api = new ApiUploadLevel(new GameObject("upload"), ext);
        string answer = null;
        api.OnSuccess = body => answer = body;
        api.AddPics(pic1, pic2);
        api.Request();
        // OnSuccess receives the raw response body, from which the new level id is read.
        WaitFor(() => answer != null);
        return SimpleJSON.JSONNode.Parse(answer)["data"]["levelId"];
    }

    // J61
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void StaffOpenTheReviewListFromTheFeed(bool staff)
    {
        UserInfo user = LogIn();
        // The server's staff file lists ids one per line; the signed-in user's id is added only in
        // the staff row.
        File.WriteAllText(Path.Combine(dataPath, "server", "staff.txt"), staff ? "7\n" + user.Id + "\n" : "7\n");
        string id = Upload("2");
        Load("BattleMain");
        // The base constructor clears UploadUserIDs, so this waits for the staff list to arrive
        // again before the review button is checked.
        WaitFor(() => LoginHelper.UploadUserIDs.Count > 0);
        FrameLoop.Run(0.1f);
        Assert.Equal(staff, Field<Button>(Main, "reviewBtn").gameObject.activeSelf);
        if (!staff)
        {
            return;
        }

        Main.OnReviewClick();
        FrameLoop.Run(0.5f);
        Assert.Equal("OnlineReview", Scene);
        LevelReviewList review = List<LevelReviewList>();
        WaitFor(() => Loaded(review, 1));

        Assert.Equal(id, review.feedModels[0].LevelID);
        // Entering review sets OnlineGameManager.isReview.
        Assert.True(OnlineGameManager.isReview);
        AssertNoErrors();
    }

    [Fact]
    public void TheBackKeyLeavesReviewAsTheBackButtonDoes()
    {
        // Review opens here without signing in; Escape must lead Home and clear isReview.
        Load("BattleMain");
        Main.OnReviewClick();
        FrameLoop.Run(0.5f);
        Assert.Equal("OnlineReview", Scene);

        Input.PressKey(KeyCode.Escape);
        FrameLoop.Run(1f);

        Assert.Equal("Home", Scene);
        Assert.False(OnlineGameManager.isReview);
    }

    // J54
    [Fact]
    public void AFeedCellSharesItsOwnLevel()
    {
        string id = Upload("1");
        Load("BattleMain");
        WaitFor(() => Loaded(List<PhotoLevelList>(), 1));
        FrameLoop.Run(0.1f);

        Cell(id).OnShareClick();
        FrameLoop.Run(0.5f);

        // The share shows up in the captured log as an analytics event carrying the level id.
        Assert.Contains("Log: Analytics.SE: online,share_list," + id, log);
        AssertNoErrors();
    }

    // J50
    [Fact]
    public void LikingALevelKeepsItOnTheDeviceAndCountsItOnTheServer()
    {
        string id = Upload("1");
        Load("BattleMain");
        WaitFor(() => Loaded(List<PhotoLevelList>(), 1));
        FrameLoop.Run(0.1f);
        PhotoFeedCell cell = Cell(id);

        cell.OnLikeClick();
        // The like reaches the server; after the cell's 0.6 s update the device keeps the like,
        // the count reads 1 and the liked sprite shows.
        WaitFor(() => (int)Details(id)["likeCount"] == 1);
        FrameLoop.Run(0.6f);
        Assert.True(UserFav.Instance.IsLike(id));
        Assert.Equal("1", cell.likeText.text);
        Assert.Equal(cell.likeSprite, cell.likeImage.sprite);

        // Unliking clears the device record and the shown count, while the server's like count
        // stays at 1.
        cell.OnLikeClick();
        FrameLoop.Run(0.6f);
        Assert.False(UserFav.Instance.IsLike(id));
        Assert.Equal("0", cell.likeText.text);
        Assert.Equal(cell.unlikeSprite, cell.likeImage.sprite);
        Assert.Equal(1, (int)Details(id)["likeCount"]);
        AssertNoErrors();
    }

    // J56
    [Fact]
    public void TheDailyChallengeLoadsItsChainOfLevelsAndOpensPhotoBattle()
    {
        for (int i = 0; i < 3; i++)
        {
            Upload("1");
        }
        Load("BattleMain");
        // -1 marks that the handler never ran.
        int queued = -1;
        // Reads the queued level count as the next scene loads, before play can take any level
        // from the queue.
        System.Action<Scene, LoadSceneMode> onLoaded = (scene, mode) => queued = Singleton<OnlineGameManager>.Instance.GetConfigPosCount();
        SceneManager.sceneLoaded += onLoaded;
        try
        {
            Main.OnChallengeClick();
            WaitFor(() => Scene == "PhotoBattle");
        }
        finally
        {
            // The handler is removed even when the wait fails, so it cannot run during later
            // tests.
            SceneManager.sceneLoaded -= onLoaded;
        }

        // All three uploaded levels were queued for the challenge.
        Assert.Equal(3, queued);
        Assert.Equal(OnlineType.ChallengeLevel, Singleton<OnlineGameManager>.Instance.GetOnlineType());
        AssertNoErrors();
    }

    // J57
    [Fact]
    public void WithTheServerDownEachChallengeRetryFailsAgainUntilItIsBack()
    {
        Upload("1");
        Load("BattleMain");
        server.Stop();
        Main.OnChallengeClick();
        WaitFor(() => Live<ConnectionFailedDialog>() != null);
        FrameLoop.Run(0.5f);
        ConnectionFailedDialog first = Live<ConnectionFailedDialog>();
        Field<Button>(first, "retryBtn").onClick.Invoke();
        // A destroyed Unity object compares equal to null, so this waits until the first dialog is
        // gone and a new one has opened for the failed retry.
        WaitFor(() => first == null && Live<ConnectionFailedDialog>() != null);
        FrameLoop.Run(0.5f);

        GameServer again = Restart();
        try
        {
            // With the server back, the retry reaches PhotoBattle and leaves no dialog open.
            Field<Button>(Live<ConnectionFailedDialog>(), "retryBtn").onClick.Invoke();
            WaitFor(() => Scene == "PhotoBattle");
        }
        finally
        {
            again.Stop();
        }
        Assert.Null(Live<ConnectionFailedDialog>());
        AssertNoErrors();
    }

    // J74
    [Fact]
    public void PlayingFromTheFeedKeepsTheLevelForARetryAndTheListForTheWayBack()
    {
        string older = Upload("1");
        Upload("1");
        Load("BattleMain");
        WaitFor(() => Loaded(List<PhotoLevelList>(), 2));
        FrameLoop.Run(0.1f);
        // The older level is the second cell, since the feed lists newest first.
        Cell(older).OnClick();
        WaitFor(() => Scene == "PhotoBattle");
        FrameLoop.Run(0.5f);

        OnlineGameManager manager = Singleton<OnlineGameManager>.Instance;
        Assert.Equal(OnlineType.CommonLevle, manager.GetOnlineType());
        // The level config reads null here until LevelResRevert restores the one just entered.
        Assert.Null(manager.GetLevelResConfig());
        manager.LevelResRevert();
        Assert.Equal(older, manager.GetLevelResConfig().LevelId);

        // With the server off, coming back shows the kept list with the entered index and the
        // scroll position restored.
        server.Stop();
        Load("BattleMain");
        PhotoLevelList feed = List<PhotoLevelList>();
        Assert.Equal(2, feed.feedModels.Count);
        Assert.Equal(1, feed.enterIndex);
        Assert.Equal(660, feed.scrollRect.content.anchoredPosition.y);
        AssertNoErrors();
    }

    // J71
    [Fact]
    public void ADownloadedFileIsKeptAndHandedBackWithoutDownloadingAgain()
    {
        // Five '?' hold an aligned "???", which is "Pz8/" in Base64, the name DownloadManager gives.
        string url = (string)Details(Upload("1"))["pictures"][0] + "?v=?????";
        // null means the callback has not run yet.
        bool? first = null;
        new DownloadManager().DownloadFile(url, downloaded => first = downloaded);
        WaitFor(() => first != null);
        // The first call downloads, and the kept file holds exactly the uploaded bytes.
        Assert.True(first);
        Assert.Equal(Png, File.ReadAllBytes(DownloadManager.GetLocalFile(url)));

        server.Stop();
        bool? second = null;
        new DownloadManager().DownloadFile(url, downloaded => second = downloaded);
        // Checked without WaitFor: the callback has already run, with false, answered from the
        // kept file while the server is down.
        Assert.False(second);
    }

    [Fact]
    public void AFailedDownloadLeavesNoPartOfItsFileBehind()
    {
        string url = (string)Details(Upload("1"))["pictures"][0];
        server.Stop();
        bool? done = null;
        new DownloadManager().DownloadFile(url, downloaded => done = downloaded);

        WaitFor(() => done != null);
        // The failure is reported as false, the temporary file is removed and the URL does not
        // count as kept.
        Assert.False(done.Value);
        Assert.False(File.Exists(DownloadManager.GetLocalFile(url) + DownloadManager.TMP));
        Assert.False(DownloadManager.IsFileExit(url));
    }

    [Fact]
    public void ADownloadMakesRoomByDroppingTheOldestOfMoreThan20Files()
    {
        // 21 files under the download prefix, one more than the 20 kept.
        string[] old = Enumerable.Range(0, 21).Select(i => Path.Combine(dataPath, DownloadManager.PREFIX + "old" + i)).ToArray();
        for (int i = 0; i < old.Length; i++)
        {
            File.WriteAllText(old[i], "");
            // File i is dated 30 minus i hours back, so old[0] is the oldest.
            File.SetLastWriteTimeUtc(old[i], System.DateTime.UtcNow.AddHours(i - 30));
        }
        string url = (string)Details(Upload("1"))["pictures"][0];
        bool? done = null;
        new DownloadManager().DownloadFile(url, downloaded => done = downloaded);
        WaitFor(() => done != null);

        // Only the oldest file is dropped, and the new download is kept.
        Assert.False(File.Exists(old[0]));
        Assert.True(old.Skip(1).All(File.Exists));
        Assert.True(DownloadManager.IsFileExit(url));
    }

    private GameServer Restart()
    {
        // Same port and data folder as the stopped server, so URLs built from BaseUrl and the
        // stored levels stay valid.
        var again = new GameServer(new System.Uri(server.BaseUrl).Port, Path.Combine(dataPath, "server"));
        again.Start();
        return again;
    }
}
