/*
 * Chapter clear celebration. Start hides the next button and the logo, then launches trails every
 * half second along random paths to shuffled explosion points, where each trail is destroyed and
 * its firework is shown. The last launch starts the win logo with star sounds and, later, the next
 * button. Next tries a hidden level before falling back to the chapter list, while back and home
 * go to the chapter list and call TrySetChapterOrder.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChapterClearDialogContent : DialogContext
{
    public ChapterClearDialogContent()
    {
    }
}
public class ChapterClearDialog : Dialog<ChapterClearDialogContent>
{
    // ------------------------------ Field ------------------------------
    [SerializeField]
    private Button nextBtn;
    [SerializeField]
    private GameObject winLogoAnimation;
    [Header("Animation")]
    [SerializeField]
    private GameObject[] fireworks;
    [SerializeField]
    private GameObject[] trails;
    [SerializeField]
    private Transform[] explosionPos;
    [SerializeField]
    private RectTransform fireworksArea;
    private Canvas canvas;

    // ------------------------------ Method ------------------------------

    public static void ShowDialog()
    {
        DialogUtil.ShowDialogWithContext<ChapterClearDialogContent>("ChapterClearDialog", new ChapterClearDialogContent());
    }

    private void Start()
    {
        nextBtn.onClick.AddListener(OnNextClick);
        // Hidden here so it only appears through ShowButtonAnimation after the last trail has
        // launched.
        nextBtn.gameObject.SetActive(false);
        winLogoAnimation.gameObject.SetActive(false);

        ShowTairlParticleAnimation();
    }

    public override void Show()
    {
        base.Show();
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
        {
            SoundManager.StopOnlineMusic();
        }
    }

    protected override bool HandleBackEvent()
    {
        OnBack();
        return true;
    }

    private void OnDestroy()
    {
        nextBtn.onClick.RemoveAllListeners();
    }

    private void OnNextClick()
    {
        // A false result from GotoHideLevel means no hidden level was entered, so the chapter list
        // is shown instead.
        if (!Singleton<HideChapterManager>.Instance.GotoHideLevel())
        {
            SceneNavigator.GotoChapterList();
        }
    }

    private void OnBack()
    {
        SceneNavigator.GotoChapterList();
        Singleton<HideChapterManager>.Instance.TrySetChapterOrder();
    }

    public void OnHomeClick()
    {
        Close();
        OnBack();
    }

    public void OnShareClick()
    {
        SoundManager.ClickSound();
        Timer.Schedule(0.3f, () =>
        {
            PlatformUtils.ShareLevel(SceneNavigator.feedModel.LevelID);
        }, this);
    }

    private void ShowButtonAnimation(Transform target)
    {
        // Starts from zero scale so the sequence pops it in: up to 1.2 over 0.5s, then to 1.0, 1.1
        // and 1.0 at 0.2s each, for 1.1s in total.
        target.transform.localScale = Vector3.zero;
        target.gameObject.SetActive(true);
        Sequence btnSeq = DOTween.Sequence();
        btnSeq.Append(target.DOScale(1.2f, 0.5f)).Append(target.DOScale(1.0f, 0.2f))
              .Append(target.DOScale(1.1f, 0.2f)).Append(target.DOScale(1, 0.2f));
    }

    private Vector2 GetFirewrokPos()
    {
        while (true)
        {
            // Picks a screen point at least 100 pixels from the side edges and between 50% and 90%
            // of screen height, retrying until it lies outside fireworksArea.
            Vector2 pos = new Vector2(Random.Range(100, Screen.width - 100), Random.Range(Screen.height * 0.5f, Screen.height * 0.9f));
            if (!RectTransformUtility.RectangleContainsScreenPoint(fireworksArea, pos))
            {
                return Camera.main.ScreenToWorldPoint(pos);
            }
        }
    }

    private void ShowTairlParticleAnimation()
    {
        // Each array is shuffled on its own, so trail i gets a random explosion point;
        // explosionPos and fireworks are indexed by the trail index, so both need at least as many
        // entries as trails.
        CollectionHelper.Shuffle<GameObject>(trails);
        CollectionHelper.Shuffle<Transform>(explosionPos);
        float showTime = 0.5f;
        for (int i = 0; i < trails.Length; ++i)
        {
            // Copies the loop variable so each scheduled closure keeps its own index.
            int index = i;
            // Trail i launches at 0.5*(i+1) seconds, so with three trails the launches happen at
            // 0.5, 1.0 and 1.5 seconds.
            Timer.Schedule(showTime * (i + 1), () =>
            {
                print(index);
                List<Vector3> movePos = GetMovePath.GetDiamondMovePath(trails[index].transform.position, explosionPos[index].position, (ParticleMoveType)Random.Range(0, System.Enum.GetNames(typeof(ParticleMoveType)).Length));
                var trail = trails[index].gameObject;
                trail.SetActive(true);
                SoundManager.OnlineFireWorksSound();
                // Moves along the path in one second, then destroys the trail and shows the
                // firework with the same index at its explosion point.
                trail.transform.DOPath(movePos.ToArray(), 1, PathType.Linear, PathMode.Full3D, 10).OnComplete(() =>
                {
                    ShowExplosion(trail,  explosionPos[index].position, index);
                });
                // Only the final trail's launch starts the logo and button timers, not its
                // arrival.
                if (index == trails.Length - 1)
                {
                    ShowWinLogoAnimation();
                    ShowButtonGroup();
                }
            }, this);
        }
    }

    private void ShowExplosion(GameObject trail, Vector2 pos, int index)
    {
        Destroy(trail.gameObject);
        fireworks[index].transform.position = pos;
        fireworks[index].gameObject.SetActive(true);
    }

    private void ShowWinLogoAnimation()
    {
        SoundManager.OnlineWinSound();
        winLogoAnimation.gameObject.SetActive(true);
        Timer.Schedule(1.2f, () =>
        {
            SoundManager.OnlineFinishStarSound();
        }, this);
        Timer.Schedule(1.4f, () =>
        {
            SoundManager.OnlineFinishStarSound();
        }, this);
        Timer.Schedule(1.7f, () =>
        {
            SoundManager.OnlineFinishStarSound();
        }, this);
    }


    private void ShowButtonGroup()
    {
        Timer.Schedule(3f, () =>
        {
            ShowButtonAnimation(nextBtn.transform);
        }, this);
    }
}
