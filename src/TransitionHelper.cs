using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionHelper : MonoSingleton<TransitionHelper>
{
    public static float PageTransitionDuration = 0.5f;

    public void DoTransition(string sceneName, bool isFade)
    {
        SceneManager.LoadScene(sceneName);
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
            transition.PlayGoneAnim(() => Destroy(transition.gameObject));
        }, this);
    }
}
