/*
 * Checks what starting the game does at Home: UserStrategy.Launch adds one to the stored launch
 * count, the ad bridge and the home music come up, and the saved quiet-music setting keeps that
 * music off.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
    private static bool MusicPlaying(string clip)
    {
        return Resources.FindObjectsOfTypeAll<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    [Fact]
    public void HomeStartsWithServicesAndMusicAndTheLaunchCounts()
    {
        // Runs UserStrategy's static initialization first, so the baseline count is read after
        // anything that initialization stores.
        RuntimeHelpers.RunClassConstructor(typeof(UserStrategy).TypeHandle);
        int launches = PlayerPrefs.GetInt("us_launch_count");
        UserStrategy.Launch();
        Load("Home");

        Assert.Equal(launches + 1, PlayerPrefs.GetInt("us_launch_count"));
        Assert.NotNull(Live<HomeController>());
        Assert.NotNull(AndroidAdBridge.Instance);
        Assert.True(MusicPlaying("music_home"));
        AssertNoErrors();
    }

    [Fact]
    public void HomeMusicStaysOffWhenTurnedOff()
    {
        CPlayerPrefs.SetBool("is_quiet_music", true);
        Load("Home");

        Assert.False(MusicPlaying("music_home"));
    }
}
