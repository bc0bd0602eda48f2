/*
 * Runs the online review hub. Start plays music and requests the upload-user list, and the JSON
 * reply fills the static LoginHelper.UploadUserIDs. For ordinary users, creating a level goes
 * straight to the photo editor. Upload users first pick a category in a panel, and each button
 * there sets LoginHelper.SpecifyUserId before opening the editor. Back returns home and resets the
 * shared online review state.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;


public class OnlineReviewController : BaseController
{
	[SerializeField]
	private Canvas photoListBar;
	[SerializeField]
	private BasePhotoList photoLevelList;
	public GameObject uploadUserTypes;

	private void Start()
	{
		if (!CPlayerPrefs.GetBool("is_quiet_music", false))
		{
			SoundManager.PlayHomeMusic();
		}
		InitPage();
		GetUploadLevelsUsers();
	}

	public void OnBackClicked()
	{
		// Leaving resets the static isReview flag and the shared OnlineGameManager, so review
		// state does not carry over to the home screen.
		SceneNavigator.GoHome();
		OnlineGameManager.isReview = false;
		Singleton<OnlineGameManager>.Instance.Clear();
	}

	protected override bool HandleBackEvent()
	{
		OnBackClicked();
		return true;
	}

	void InitPage()
	{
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
			// The panel is rewired on every click, so old listeners are removed first; without
			// this, each tap would stack another GoUploadByType call on every button. Passing true
			// also includes inactive buttons.
			foreach (Button button in uploadUserTypes.GetComponentsInChildren<Button>(true))
			{
				button.onClick.RemoveAllListeners();
			}
        	// Buttons are found by child name, so renaming one in the scene makes Find return
        	// null.
        	uploadUserTypes.transform.Find("LifeButton").gameObject.GetComponent<Button>().onClick.AddListener(()=>
        	{
				GoUploadByType(LoginHelper.UserLife);
			});
			uploadUserTypes.transform.Find("ManButton").gameObject.GetComponent<Button>().onClick.AddListener(()=>
        	{
				GoUploadByType(LoginHelper.UserMan);
			});
			uploadUserTypes.transform.Find("WomenButton").gameObject.GetComponent<Button>().onClick.AddListener(()=>
        	{
				GoUploadByType(LoginHelper.UserWomen);
			});
			uploadUserTypes.transform.Find("CartoonButton").gameObject.GetComponent<Button>().onClick.AddListener(()=>
        	{
				GoUploadByType(LoginHelper.UserCartoon);
			});
			uploadUserTypes.transform.Find("SpoofButton").gameObject.GetComponent<Button>().onClick.AddListener(()=>
        	{
				GoUploadByType(LoginHelper.UserSpoof);
			});
			uploadUserTypes.transform.Find("SportButton").gameObject.GetComponent<Button>().onClick.AddListener(()=>
        	{
				GoUploadByType(LoginHelper.UserSport);
			});
			uploadUserTypes.transform.Find("GameButton").gameObject.GetComponent<Button>().onClick.AddListener(()=>
        	{
				GoUploadByType(LoginHelper.UserGame);
			});
		}
	}

	public void GetUploadLevelsUsers()
	{
		ApiMatch apiMatch = new ApiMatch(gameObject);
		// A fresh response and a cached one go through the same handler.
		apiMatch.OnSuccess = apiMatch.OnCacheRestore = TestUserReturn;
		apiMatch.Request();
	}

	void TestUserReturn(string data)
	{
		// Once the list holds any IDs, later replies are ignored, for example when both the cached
		// and the network callbacks arrive.
		if(LoginHelper.UploadUserIDs.Count>0)
			return;
		JSONNode jsonNode = JSONNode.Parse(data);
		JSONArray users = jsonNode["data"]["lists"].AsArray;
		for (int i = 0; i < users.Count; i++)
		{
			LoginHelper.UploadUserIDs.Add(users[i]);

		}
	}

	void GoUploadByType(string userId)
	{
		LoginHelper.SpecifyUserId = userId;

		SceneNavigator.GotoPhotoEditor();
	}
}
