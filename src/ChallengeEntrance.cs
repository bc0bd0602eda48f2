/*
 * Loads the daily challenge. It requests the photo list, taking either a fresh or a cached
 * response, then loads each level's play info in turn from the last list entry back to the first.
 * When all are loaded it switches to the photo battle scene. One static instance is reused across
 * calls, and obj and mono are kept so that error dialogs can retry the whole entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class ChallengeEntrance
{
    private GameObject obj;
    private MonoBehaviour mono;
    private List<PhotoFeedModel> feedModels;
	private static ChallengeEntrance challengeEntrance;

    private int progress;
    
	public static void Enter(GameObject obj, MonoBehaviour mono)
	{
		if (challengeEntrance == null)
		{
			challengeEntrance = new ChallengeEntrance ();
		}

		challengeEntrance.ChallengeEnter (obj, mono);
	}
	
    public void ChallengeEnter(GameObject obj, MonoBehaviour mono)
    {
        this.obj = obj;
        this.mono = mono;
        ApiDailyChallenge api = new ApiDailyChallenge(obj);
        api.OnError = OnError;
        api.OnSuccess = OnSuccess;
        api.OnCacheRestore = OnCacheRestore;
        api.Request(1);
        LevelTransitionDialog.StartLoading();
    }

    void OnError(string error)
    {
        ConnectionFailedDialog.ShowDialog(() => {
            ChallengeEnter(obj, mono);
        });
        LevelTransitionDialog.EndLoading();
    }

    void OnSuccess(string success)
    {
        LoadInfo(success);
    }

    void OnCacheRestore(string cache)
    {
        LoadInfo(cache);
    }

    void LoadInfo(string info)
    {
        // The response must hold data.lists. A null or empty model list goes through OnError, so
        // the player gets the retry dialog.
        var lists = JSONNode.Parse(info)["data"]["lists"];
		Debug.Log(JSONNode.Parse(info)["data"]["levelId"]);
        feedModels = PhotoFeedModel.CreateModelList(lists);
        if (feedModels == null || feedModels.Count == 0)
        {
            OnError("Photo List Is Null");
            return;
        }
        // Clearing the manager's level resources and resetting progress before the first load
        // makes progress count from zero for this list.
        Clear();
        new LoadPlayInfo(obj, mono).LoadInfo(feedModels[feedModels.Count - 1].LevelID, OnCompleted, OnFail);
    }

    void Clear()
    {
        Singleton<OnlineGameManager>.Instance.LevelResClear();
        progress = 0;
    }
    
    void OnCompleted()
    {
        // The next level starts only on every second completion callback, with i = progress / 2.
        // With three models, index 2 loads first; progress 2 loads index 1; progress 4 loads index
        // 0; progress 6 gives i = 3, which ends the chain and opens the battle scene.
        progress++;
        if (progress % 2 == 0)
        {
            int i = progress / 2;
            if (i < feedModels.Count)
            {
                new LoadPlayInfo(obj, mono).LoadInfo(feedModels[feedModels.Count - 1 - i].LevelID, OnCompleted, OnFail);
            }
            else
            {
                Singleton<OnlineGameManager>.Instance.SetOnlineType(OnlineType.ChallengeLevel);
                SceneNavigator.GotoPhotoBattle();
            }
        }
    }

    void OnFail()
    {
        ConnectionFailedDialog.ShowDialog(() =>
        {
            ChallengeEnter(obj, mono);
        });
    }
}
