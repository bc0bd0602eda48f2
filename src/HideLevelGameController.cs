/*
 * Plays a hidden-chapter level: session setup takes chapter and level info from the scene
 * navigator and numbers the level from hidden-chapter progress, the opening is a synopsis prefab
 * shown only at progress 0, and the ending is a prefab chosen by the chapter's synopses number.
 */
using System;
using UnityEngine;

public class HideLevelGameController : GameController
{
    protected override void SetGameSession()
    {
        chapterInfo = SceneNavigator.ChapterInfo;
        levelInfo = SceneNavigator.LevelInfo;
        // Progress 0 plays as level 1.
        level = Singleton<HideChapterManager>.Instance.GetHideChapterProgress() + 1;
        chapter = chapterInfo.Id;
        
        gameSession = LevelManager.Instance.CreateSession(chapterInfo, levelInfo);
        gameArea.SetGameSession(gameSession);
    }
    
    protected override void ShowOpening()
    {
        HideChapterInfo hideChapterInfo = Singleton<HideChapterManager>.Instance.GetHideChapter();
        int hideChapterProgress = Singleton<HideChapterManager>.Instance.GetHideChapterProgress();
        
        if (hideChapterProgress == 0)
        {
            UnityEngine.Object synopsis = Resources.Load<GameObject>(String.Format("Synopses/Synopsis_{0:000}", hideChapterInfo.synopses));
            if (synopsis)
            {
                // Set before pausing so OnGameStart and the back key leave the level paused until
                // the synopsis completes.
                isShowOpening = true;
                var synopsisObj = Instantiate(synopsis, canvas.transform) as GameObject;
                
                OnPause();
                bottomBar.HideMask();
                
                var destroyable = synopsisObj.GetComponent<Destroyable>();
                destroyable.SetOnComplete(delegate
                {
                    OnResume();
                    isShowOpening = false;
                });
            }
        }
    }
    
    protected override bool ShowEnding(Action onComplete)
    {
        bool showEnding = false;
        UnityEngine.Object ending = Resources.Load(String.Format("Endings/End_{0:000}", chapterInfo.synopses));
        // Without an ending prefab this returns false and OnWin opens the win dialog directly.
        if (ending)
        {
            var endingObj = Instantiate(ending, canvas.transform) as GameObject;
            var destroyable = endingObj.GetComponent<Destroyable>();
            destroyable.SetOnComplete(delegate
            {
                onComplete();
            });
            showEnding = true;
        }
        
        return showEnding;
    }
}
