/*
 * Drives the online home screen, which shows either the photo feed canvas or the user canvas
 * depending on the list type stored in OnlineGameManager. Each top bar's jump callback swaps the
 * canvases and asks the newly shown lists to load. At start the screen fetches the upload-user
 * list once. Upload users then get a review button and, on create, a chooser of upload types
 * instead of going straight to the photo editor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using DG.Tweening;

public class BattleMainController : BaseController
{
    [SerializeField]
    private Canvas photoListBar;
    [SerializeField]
    private Canvas userListBar;

    [SerializeField]
    private BasePhotoList photoLevelList;

    [SerializeField]
    private BasePhotoList historyList;

    [SerializeField]
    private BasePhotoList postsList;

    [SerializeField]
    private BaseFeedTopBar photoTopBar;

    [SerializeField]
    private BaseFeedTopBar userTopBar;
    [SerializeField]
    private UserInfoBar userInfoBar;

    [SerializeField]
    private Button reviewBtn;
    public GameObject uploadUserTypes;

    // Use this for initialization
    void Start()
    {
        // Home music starts unless the player has turned it off with the is_quiet_music
        // preference.
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
        {
            SoundManager.PlayHomeMusic();
        }
        InitPage();
        // Switching to the user canvas refreshes the info bar and lets both user lists load, while
        // switching back only checks the photo list.
        photoTopBar.jumpCallBack = () =>
        {
            photoListBar.gameObject.SetActive(false);
            userListBar.gameObject.SetActive(true);
            userInfoBar.Refresh();
            historyList.CheckLoad();
            postsList.CheckLoad();
        };
        userTopBar.jumpCallBack = () =>
        {
            photoListBar.gameObject.SetActive(true);
            userListBar.gameObject.SetActive(false);
            photoLevelList.CheckLoad();
        };
        GetUploadLevelsUsers();
    }

    public void OnBackClicked()
    {
        SceneNavigator.GoHome();
    }

    protected override bool HandleBackEvent()
    {
        SceneNavigator.GoHome();
        return true;
    }

    void InitPage()
    {
        // Any list type other than Photo opens on the user canvas.
        ListType type = Singleton<OnlineGameManager>.Instance.GetCurrentListType();
        if (type == ListType.Photo)
        {
            photoListBar.gameObject.SetActive(true);
            userListBar.gameObject.SetActive(false);
        }
        else
        {
            photoListBar.gameObject.SetActive(false);
            userListBar.gameObject.SetActive(true);
        }

        userInfoBar.InitPage(type);
    }

    public void OnChallengeClick()
    {
        ChallengeEntrance.Enter(gameObject, this);
        
    }

    public void OnCreateBtnClick()
    {
        SoundManager.ClickSound();
        if (!LoginHelper.isUploadUser)
        {
            SceneNavigator.GotoPhotoEditor();
            PlatformUtils.ReportEvent("online", "home", "create");
        }
        else
        {
            uploadUserTypes.gameObject.SetActive(true);
            // The chooser is reused on each open, so the runtime listeners of all its buttons,
            // inactive ones included, are removed before new ones are added; otherwise one tap
            // would also run every earlier listener.
            foreach (Button button in uploadUserTypes.GetComponentsInChildren<Button>(true))
            {
                button.onClick.RemoveAllListeners();
            }
            // Each child is found by name, so a renamed button makes Find return null and this
            // line throw.
            uploadUserTypes.transform.Find("LifeButton").gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                GoUploadByType(LoginHelper.UserLife);
            });
            uploadUserTypes.transform.Find("ManButton").gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                GoUploadByType(LoginHelper.UserMan);
            });
            uploadUserTypes.transform.Find("WomenButton").gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                GoUploadByType(LoginHelper.UserWomen);
            });
            uploadUserTypes.transform.Find("CartoonButton").gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                GoUploadByType(LoginHelper.UserCartoon);
            });
            uploadUserTypes.transform.Find("SpoofButton").gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                GoUploadByType(LoginHelper.UserSpoof);
            });
            uploadUserTypes.transform.Find("SportButton").gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                GoUploadByType(LoginHelper.UserSport);
            });
            uploadUserTypes.transform.Find("GameButton").gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                GoUploadByType(LoginHelper.UserGame);
            });
        }
        
    }

    public void GetUploadLevelsUsers()
    {
        ApiMatch apiMatch = new ApiMatch(gameObject);
        // The same handler serves cached and fresh responses; on a cache hit it runs twice, and
        // the second call adds nothing because TestUserReturn returns once the ID list is
        // non-empty.
        apiMatch.OnSuccess = apiMatch.OnCacheRestore = data =>
        {
            TestUserReturn(data);
            if (LoginHelper.isUploadUser)
            {
                reviewBtn.gameObject.SetActive(true);
            }
        };
        apiMatch.Request();
    }

    void TestUserReturn(string data)
    {
        // The ID list is filled only once. For example, a cached response with three entries fills
        // it, and a later response is ignored because the count is already 3.
        if (LoginHelper.UploadUserIDs.Count > 0)
        {
            return;
        }
        SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(data);
        // Expects the IDs under data.lists in the response JSON.
        SimpleJSON.JSONArray players = json["data"]["lists"].AsArray;
        for (int i = 0; i < players.Count; i++)
        {
            LoginHelper.UploadUserIDs.Add(players[i]);
        }
    }
    void GoUploadByType(string userId)
    {
        LoginHelper.SpecifyUserId = userId;
        SceneNavigator.GotoPhotoEditor();
    }

    public void OnReviewClick()
    {
        OnlineGameManager.isReview = true;
        Singleton<OnlineGameManager>.Instance.Clear();
        SceneNavigator.GotoReview();
    }

}
