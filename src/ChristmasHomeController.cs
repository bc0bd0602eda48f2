/*
 * Christmas home screen: plays Christmas music unless the quiet-music preference is set, and its
 * start button opens the game in Normal mode.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChristmasHomeController : BaseController
{

    // Use this for initialization
    void Start()
    {
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
            SoundManager.PlayChristmasMusic();
    }

    public void OnStartGameClicked()
    {
        SceneNavigator.GotoChristmasGame(GamePlayMode.Normal);
    }
}
