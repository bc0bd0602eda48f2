/*
 * Tutorial try dialog: ShowDialog stores the level config in a static field. Try then sets
 * isTryPlay, configures OnlineGameManager with CommonLevle and that config, and starts the photo
 * battle.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTryDialog : Dialog
{
    [SerializeField]
    private Button tryBtn;

    public static bool isTryPlay { get; set; }

    private static LevelResConfig levelResConfig;

    public static void ShowDialog(LevelResConfig config)
    {
        levelResConfig = config;
        DialogUtil.ShowDialog("TutorialTryDialog");
    }

    void Start()
    {
        tryBtn.onClick.AddListener(OnTryClick);
    }

    public void OnTryClick()
    {
        SoundManager.ClickSound();
        isTryPlay = true;
        Singleton<OnlineGameManager>.Instance.SetOnlineType(OnlineType.CommonLevle);
        Singleton<OnlineGameManager>.Instance.SetLevelResConfig(levelResConfig);
        SceneNavigator.GotoPhotoBattle();
    }

    protected override bool HandleBackEvent()
    {
        // The back event is reported handled, with no action taken.
        return true;
    }
}
