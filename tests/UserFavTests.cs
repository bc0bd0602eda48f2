/*
 * Tests that likes and play history survive a new UserFav instance, that play history is trimmed
 * to 200 ids, and that an unreadable list file is removed. Restarted clears the cached singleton
 * so the next Instance reads the files again.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class UserFavTests : GameTest
{
    // A new start of the game: UserFav reads its files again.
    private static UserFav Restarted()
    {
        // Clearing the private static instance by reflection makes the next Instance build a new
        // object from the files.
        typeof(UserFav).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        return UserFav.Instance;
    }

    // J70
    [Fact]
    public void LikesAndHistoryAreKeptInFilesAcrossAStart()
    {
        UserFav.Instance.SaveLikes("1001");
        UserFav.Instance.SaveLikes("1002");
        UserFav.Instance.DeleteLike("1001");
        UserFav.Instance.SavePlayHistory("1003");
        // Saving the same id twice keeps one entry.
        UserFav.Instance.SavePlayHistory("1003");

        UserFav fav = Restarted();

        Assert.Equal(new[] { "1002" }, fav.GetLikes(10));
        Assert.Equal(new[] { "1003" }, fav.GetPlayHistory(10));
        Assert.True(File.Exists(Path.Combine(dataPath, "UserFav", "likes")));
        Assert.True(File.Exists(Path.Combine(dataPath, "UserFav", "history")));
    }

    [Fact]
    public void AtMost200IdsAreKeptAndTheOldestGoFirstAndTheNewestShow()
    {
        for (int i = 1; i <= 201; i++)
        {
            UserFav.Instance.SavePlayHistory(i.ToString());
        }

        UserFav fav = Restarted();

        Assert.Equal(200, fav.GetPlayHistory(300).Count);
        // Of 201 ids, "1" was dropped to keep 200. A limit of 20 returns the newest twenty, 182 to
        // 201, oldest first.
        Assert.Equal(Enumerable.Range(182, 20).Select(i => i.ToString()), fav.GetPlayHistory(20));
    }

    [Fact]
    public void ACorruptFileIsDeletedAndTheListStartsEmpty()
    {
        string file = Path.Combine(dataPath, "UserFav", "likes");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // A truncated JSON array cannot be read, so UserFav deletes the file and starts with an
        // empty list.
        File.WriteAllText(file, "[\"1001\",");

        Assert.Empty(UserFav.Instance.GetLikes(10));
        Assert.False(File.Exists(file));
    }
}
