using UnityEngine;
using UnityEngine.SceneManagement;

// once a page is in, the game on it starts (GameStartEvent)
public class TransitionHelper : MonoSingleton<TransitionHelper>
{
    public static float PageTransitionDuration = 0.5f;

    public void DoTransition(string sceneName, bool isFade)
    {
        SceneManager.LoadScene(sceneName);
        Timer.Schedule(PageTransitionDuration, () =>
        {
            GameEvents.GameStartEvent.Invoke();
        }, this);
    }

    // covers the scene change with the level title (LevelTransition), which fades out once the page is in
    public void DoTransitionForLevel(string sceneName, bool isHideLevel)
    {
        LevelTransition transition = Instantiate(Resources.Load<LevelTransition>("Prefabs/LevelTransition"));
        transition.isHide = isHideLevel;
        DontDestroyOnLoad(transition.gameObject);
        SceneManager.LoadScene(sceneName);
        Timer.Schedule(PageTransitionDuration, () =>
        {
            transition.PlayGoneAnim(() =>
            {
                Destroy(transition.gameObject);
                GameEvents.GameStartEvent.Invoke();
            });
        }, this);
    }
}
