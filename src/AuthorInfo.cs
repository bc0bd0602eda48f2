/*
 * Holds the credit for one level's picture, read by Parse from a JSON node's level, author and url
 * fields.
 */
using SimpleJSON;
using UnityEngine;

public class AuthorInfo
{
    public int LevelId
    {
        get;
        private set;
    }

    public string Author
    {
        get;
        private set;
    }

    public string Url
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns null when Url is null or empty. A Pexels url gets the Pexels license page, and any
    /// other url gets the Creative Commons BY 2.0 page.
    /// </summary>
    public string CCUrl
    {
        get
        {
            if (string.IsNullOrEmpty(this.Url))
            {
                return null;
            }
            if (this.Url.StartsWith("https://www.pexels.com"))
            {
                return "https://www.pexels.com/creative-commons-images/";
            }
            return "https://creativecommons.org/licenses/by/2.0/";
        }
    }

    public static AuthorInfo Parse(JSONNode node)
    {
        int levelId = node["level"].AsInt;
        string author = node["author"];
        string url = node["url"];
        return new AuthorInfo() { LevelId = levelId, Author = author, Url = url };
    }
}
