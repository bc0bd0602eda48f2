/*
 * Value types for feed entries and a page of them. CreateModel builds one entry from a SimpleJSON
 * node with "user" and "level" children, relying on the node's implicit string and int
 * conversions. CreateModelList maps an array node through it. The two level image URLs are not
 * filled by this parsing.
 */
using System.Collections.Generic;
using UnityEngine.PlayerLoop;

public struct PhotoFeedModel
{
    public string LevelID { get; set; }
    public string PreviewImage1URL { get; set; }

    public string LevelImage1URL { get; set; }
    public string LevelImage2URL { get; set; }

    public string AuthorID { get; set; }
    public string AuthorName { get; set; }
    public string AvatarImageURL { get; set; }

    public int LikeCount { get; set; }
    public int PlayCount { get; set; }

    public static List<PhotoFeedModel> CreateModelList(SimpleJSON.JSONNode node)
    {
        var list = new List<PhotoFeedModel>();
        var listNodes = node.AsArray;

        for (int i = 0; i < listNodes.Count; ++i)
        {
            list.Add(CreateModel(listNodes[i]));
        }

        return list;
    }

    public static PhotoFeedModel CreateModel(SimpleJSON.JSONNode node)
    {
        var userInfoNode = node["user"];
        var levelInfoNode = node["level"];

        return new PhotoFeedModel
        {
            LevelID = levelInfoNode["levelId"],
            PreviewImage1URL = levelInfoNode["previewUrl"],
            AuthorID = userInfoNode["userId"],
            AuthorName = userInfoNode["userNick"],
            AvatarImageURL = userInfoNode["profileUrl"],
            LikeCount = levelInfoNode["likeCount"],
            PlayCount = levelInfoNode["playCount"]
        };
    }
}

/// <summary>
/// One parsed page: PagesCount and SortType become the list's totalPages and sortType.
/// </summary>
public struct PhotoFeedModelList
{
    public int PagesCount { get; set; }
    public List<PhotoFeedModel> PhotoFeedModels { get; set; }
    public int SortType { get; set; }
}
