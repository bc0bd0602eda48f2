/*
 * Builds share text for a photo-battle level and opens a level by its id, with this component
 * hosting the loading coroutines.
 */
using UnityEngine;

public class ShareLevelContent
{
    public string Title { get; set; }

    public string Content { get; set; }
}

public class DeepLink : MonoSingleton<DeepLink>
{
    public void OpenLevel(string levelId)
    {
        SceneNavigator.GotoPhotoBattle(levelId, this);
    }

    public static ShareLevelContent MakeShareContent(string levelId)
    {
        // The title is fixed; the content appends the level id to a share address.
        string title = "I Bet You Can't Find All Differences!";
        string content = string.Format("Come and find! #Find The Differences - Online. " +
        "http://www.share-site.example/share/level/{0}", levelId);
        return new ShareLevelContent()
        {
            Title = title,
            Content = content,
        };
    }
}
