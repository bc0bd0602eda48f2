using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EditorTests : OnlineLevelTest
{
    /// <summary>Opens the editor from Home and takes the upper photo with the camera, the lower from the gallery.</summary>
    private PhotoEditorGameArea PickTwoPhotos(string galleryType = ".png")
    {
        foreach (string setting in new[] { "NATIVE_CAMERA_IMAGE", "NATIVE_GALLERY_IMAGE" })
        {
            string file = Path.Combine(dataPath, setting.ToLowerInvariant() + (setting == "NATIVE_GALLERY_IMAGE" ? galleryType : ".png"));
            File.WriteAllBytes(file, Png);
            Environment.SetEnvironmentVariable(setting, file);
        }
        CPlayerPrefs.SetBool("online_first_editor", false);
        OpenEditor();
        var area = Live<PhotoEditorGameArea>();
        area.OnUpLoadUpContainer();
        FrameLoop.Run(0.5f);
        Live<PicSelectDialog>().OnCamBtnClick();
        FrameLoop.Run(1f);
        area.OnUpLoadDownContainer();
        FrameLoop.Run(0.5f);
        Live<PicSelectDialog>().OnGalleryBtnClick();
        FrameLoop.Run(1f);
        return area;
    }

    private void OpenEditor()
    {
        Load("Home");
        Live<HomeController>().OnEditorClick();
        FrameLoop.Run(1f);
    }

    /// <summary>Taps the upper picture's marker layer at a point measured from its centre.</summary>
    private static void Mark(PhotoEditorGameArea area, Vector2 fromCentre)
    {
        AnswerBuild build = Field<AnswerBuild>(area, "upAnswerBuild");
        Vector2 at = build.transform.TransformPoint(fromCentre);
        build.OnPointerClick(new PointerEventData(EventSystem.current) { position = at, pressPosition = at });
        FrameLoop.Run(0.2f);
    }

    /// <summary>Sends the marked level: confirm, crop, and the Android side's two compressed files.</summary>
    private void Send()
    {
        Live<PhotoEditorController>().OnSendClick();
        FrameLoop.Run(1f);
        Call(Live<AffirmSendDialog>(), "OnSendClick");
        FrameLoop.Run(1f);
        if (Live<UserLoginDialog>() != null)
        {
            Live<UserLoginDialog>().OnGuestBtnClick();
        }
        WaitFor(() => Live<UploadingDialog>() != null && Directory.GetFiles(dataPath, "crop_*").Length == 2);
        foreach (string crop in Directory.GetFiles(dataPath, "crop_*").OrderBy(f => f))
        {
            Live<PhotoEditorController>().OnCompressed(crop);
        }
        WaitFor(() => Live<UploadResultDialog>() != null);
    }

    private static void GuestLogin()
    {
        var login = UserLogin.Instantiate(null);
        login.Login(AuthType.Guest, true);
        WaitFor(() => LoginHelper.IsLoggedIn());
    }

    [Theory]
    [InlineData(".png")]
    [InlineData(".gif")]
    public void J58_MakeALevelFromTwoPhotosAndUploadIt(string galleryType)
    {
        StartServer();
        PhotoEditorGameArea area = PickTwoPhotos(galleryType);
        foreach (Vector2 d in Diffs)
        {
            Mark(area, d);
        }
        Send();

        Assert.True(Field<GameObject>(Live<UploadResultDialog>(), "successPanel").activeSelf);
        JSONNode feed = ServerGet("level/lists?userId=0&type=1&page=1")["data"]["lists"];
        Assert.Equal(1, feed.Count);
        JSONNode level = ServerGet("level/details?id=" + feed[0]["level"]["levelId"])["data"];
        Assert.Equal(LoginHelper.GetLoginUserInfo().Id, (string)level["user"]["userId"]);
        Assert.Equal(Diffs, level["ext"].Children.Select(p => new Vector2(p["x1"].AsFloat, p["y1"].AsFloat)));
        AssertNoErrors();
    }

    [Fact]
    public void J59_TheEditorTutorialEndsInATryPlay()
    {
        OpenEditor();
        for (int step = 0; step < 4; step++)
        {
            Field<Button>(Live<TutorialPanel>(), "clickBtn").onClick.Invoke();
            FrameLoop.Run(1f);
        }
        Vector2 mark = Field<AnswerBuild>(Live<PhotoEditorGameArea>(), "upAnswerBuild").answers[0].rect.anchoredPosition;

        Live<TutorialTryDialog>().OnTryClick();
        FrameLoop.Run(5f);
        Assert.True(TutorialTryDialog.isTryPlay);
        TapPicture(UpPicture(), mark);
        FrameLoop.Run(6f);

        Assert.NotNull(Live<TutorialFinishDialog>());
        Assert.False(CPlayerPrefs.GetBool("online_first_editor", true));
        Live<TutorialFinishDialog>().OnOkClick();
        FrameLoop.Run(1f);
        Assert.NotNull(Live<PhotoEditorController>());
        Assert.Null(Live<TutorialPanel>());
        AssertNoErrors();
    }

    [Fact]
    public void J60_StaffUploadUnderACategoryAccount()
    {
        StartServer();
        GuestLogin();
        // The staff list the game keeps, as the server's user/match answer fills it.
        LoginHelper.UploadUserIDs.Add(LoginHelper.GetLoginUserInfo().Id);
        try
        {
            LoginHelper.SpecifyUserId = LoginHelper.UserLife;
            PhotoEditorGameArea area = PickTwoPhotos();
            Mark(area, Diffs[0]);
            Send();
        }
        finally
        {
            LoginHelper.UploadUserIDs.Clear();
            LoginHelper.SpecifyUserId = null;
        }

        JSONNode level = JSON.Parse(File.ReadAllText(Path.Combine(dataPath, "server", "levels.json")))[0];
        Assert.Equal(LoginHelper.UserLife, (string)level["authorId"]);
        Assert.Equal(1, level["status"].AsInt);
        AssertNoErrors();
    }

    [Fact]
    public void SendingNeedsAMarkAndMarksStopAtFive()
    {
        PhotoEditorGameArea area = PickTwoPhotos();
        Live<PhotoEditorController>().OnSendClick();
        FrameLoop.Run(1f);
        Assert.NotNull(Live<GeneralDialog>());
        Assert.Null(Live<AffirmSendDialog>());

        for (int i = 0; i < 6; i++)
        {
            Mark(area, new Vector2(-300f + 120f * i, 0f));
        }
        Assert.Equal(5, Field<AnswerBuild>(area, "upAnswerBuild").answers.Count);
        Assert.Equal(5, Field<AnswerBuild>(area, "downAnswerBuild").answers.Count);
        Assert.NotNull(Live<UpperLimitDialog>());
        AssertNoErrors();
    }

    [Fact]
    public void AMarksMenuShowsOnTheDialogsSortingLayer()
    {
        PhotoEditorGameArea area = PickTwoPhotos();
        Mark(area, Diffs[0]);
        Field<AnswerBuild>(area, "upAnswerBuild").answers[0].rect.GetComponent<AnswerEditor>().OnPointerDown(null);
        FrameLoop.Run(0.5f);

        Assert.Equal("Dialog", Live<InteractionController>().GetComponent<Canvas>().sortingLayerName);
    }

    [Fact]
    public void AFailedUploadCanBeRetried()
    {
        GameServer server = StartServer();
        GuestLogin();
        PhotoEditorGameArea area = PickTwoPhotos();
        Mark(area, Diffs[0]);
        server.Stop();
        Send();
        Assert.True(Field<GameObject>(Live<UploadResultDialog>(), "failPanel").activeSelf);

        server = StartServer();
        foreach (string crop in Directory.GetFiles(dataPath, "crop_*"))
        {
            File.Delete(crop);
        }
        Live<UploadResultDialog>().OnRetryClick();
        FrameLoop.Run(1f);
        WaitFor(() => Directory.GetFiles(dataPath, "crop_*").Length == 2);
        foreach (string crop in Directory.GetFiles(dataPath, "crop_*").OrderBy(f => f))
        {
            Live<PhotoEditorController>().OnCompressed(crop);
        }
        WaitFor(() => Live<UploadResultDialog>() != null && Field<GameObject>(Live<UploadResultDialog>(), "successPanel").activeSelf);

        JSONNode level = ServerGet("level/details?id=" + ServerGet("level/lists?userId=0&type=1&page=1")["data"]["lists"][0]["level"]["levelId"])["data"];
        Assert.Equal(1, level["ext"].Count);
        Assert.Null(Live<UploadingDialog>());
    }
}
