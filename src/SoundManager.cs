/*
 * Static audio player whose named wrappers map to clip names, loaded from Resources under Sounds/
 * on every play. One GameObject, kept across scene loads, holds two AudioSources, made on first
 * play: one for one-shot effects and one for looping music. Effects obey both the in-memory
 * isQuiet flag and the is_quiet_sound preference. Music obeys is_quiet_music and remembers the
 * current track name, so stop calls act only on that track.
 */
using UnityEngine;

public static class SoundManager
{
    public static bool isQuiet;

    private static AudioSource soundSource;
    private static AudioSource musicSource;
    private static string currentMusic;

    public static void ClickSound() { PlaySound("click"); }
    public static void ClickNormal() { PlaySound("click_normal"); }
    public static void ClickPerson() { PlaySound("click_person"); }
    public static void ClickTree() { PlaySound("click_tree"); }
    public static void ClickWater() { PlaySound("click_water"); }

    public static void CountDownSound() { PlaySound("countdown"); }
    public static void FailSound() { PlaySound("fail"); }
    public static void HintSound() { PlaySound("hint"); }
    public static void LevelStartSound() { PlaySound("level_start"); }
    public static void RightSound() { PlaySound("right"); }
    public static void WrongSound() { PlaySound("wrong"); }
    public static void WinSound() { PlaySound("win"); }

    public static void OnlineCollectStarSound() { PlaySound("online_collect_star"); }
    /// <summary>
    /// The index is appended directly, so OnlineCorrectSound(2) loads Sounds/online_correct_2.
    /// </summary>
    public static void OnlineCorrectSound(int index) { PlaySound("online_correct_" + index); }
    public static void OnlineFailSound() { PlaySound("online_fail"); }
    public static void OnlineFinishStarSound() { PlaySound("online_finish_star"); }
    public static void OnlineFireWorksSound() { PlaySound("online_fireworks"); }
    public static void OnlineGradeStarSound() { PlaySound("online_grade_star"); }
    public static void OnlineWinSound() { PlaySound("online_win"); }

    public static void PlayHomeMusic() { PlayMusic("music_home"); }
    public static void StopHomeMusic() { StopMusic("music_home"); }
    public static void PlayLevelMusic() { PlayMusic("music_level"); }
    public static void StopLevelMusic() { StopMusic("music_level"); }
    public static void PlayOnlineMusic() { PlayMusic("music_online"); }
    public static void StopOnlineMusic() { StopMusic("music_online"); }
    public static void PlayChristmasMusic() { PlayMusic("music_christmas"); }
    public static void StopChristmasMusic() { StopMusic("music_christmas"); }

    public static void PauseSoundEffectMusic()
    {
        if (soundSource != null)
        {
            soundSource.Pause();
        }
    }

    public static void StopSoundEffect()
    {
        if (soundSource != null)
        {
            soundSource.Stop();
        }
    }

    /// <summary>
    /// Each effect replaces the clip on the single effect source, so a new effect cuts off one
    /// still playing.
    /// </summary>
    private static void PlaySound(string name)
    {
        if (isQuiet || CPlayerPrefs.GetBool("is_quiet_sound", false))
        {
            return;
        }
        CreateSources();
        soundSource.clip = LoadClip(name);
        soundSource.loop = false;
        soundSource.Play();
    }

    private static void PlayMusic(string name)
    {
        if (CPlayerPrefs.GetBool("is_quiet_music", false))
        {
            return;
        }
        CreateSources();
        // Asking for the track that is already playing does nothing, so it is not restarted from
        // the beginning.
        if (currentMusic == name && musicSource.isPlaying)
        {
            return;
        }
        currentMusic = name;
        musicSource.clip = LoadClip(name);
        musicSource.loop = true;
        musicSource.Play();
    }

    /// <summary>
    /// Stopping a track other than the current one does nothing and currentMusic is kept; for
    /// example, StopHomeMusic while level music plays has no effect.
    /// </summary>
    private static void StopMusic(string name)
    {
        if (musicSource != null && currentMusic == name)
        {
            musicSource.Stop();
        }
    }

    private static AudioClip LoadClip(string name)
    {
        return Resources.Load<AudioClip>("Sounds/" + name);
    }

    private static void CreateSources()
    {
        // Both sources are rebuilt together if either is gone, for example after their GameObject
        // is destroyed.
        if (soundSource == null || musicSource == null)
        {
            GameObject go = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(go);
            soundSource = go.AddComponent<AudioSource>();
            musicSource = go.AddComponent<AudioSource>();
        }
    }
}
