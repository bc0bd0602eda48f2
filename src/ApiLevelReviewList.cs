using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

/// <summary>
/// Fetches pages of the user level review list without caching them. The response is parsed into
/// the same page-list shape as the level feed.
/// </summary>
public class ApiLevelReviewList : BaseAPI {

	public ApiLevelReviewList(GameObject gameObject) : base (gameObject) {
		IsSaveCache = false;
		// 15 mins
		Expired = 60 * 15;
	}

	public void Request(int page, bool forceRequest = false, int sortType = 0) {
		ForceRequest = forceRequest;

		UserInfo userInfo = LoginHelper.GetLoginUserInfo();
		// Only page is sent; no user id or sort type goes into this query.
		HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
			.Path("api/userLevelLists")
			.Param("page", page)
			.Method(HttpMethod.Get);

		SendRequest(httpClientBuilder);
	}

	/// <summary>
	/// Reads data.pageCount, data.sortType and data.lists into a PhotoFeedModelList, the same as
	/// ApiLevelFeed.ParseResponse.
	/// </summary>
	public static PhotoFeedModelList ParseResponse(string data) {
		JSONNode jsonNode = JSONNode.Parse(data);
		PhotoFeedModelList photoFeedModelList = new PhotoFeedModelList();
		photoFeedModelList.PagesCount = jsonNode["data"]["pageCount"];
		photoFeedModelList.SortType = jsonNode["data"]["sortType"];
		photoFeedModelList.PhotoFeedModels = PhotoFeedModel.CreateModelList(jsonNode["data"]["lists"]);
		return photoFeedModelList;
	}

    /// <summary>
    /// Clears cached level/lists pages from startPage to pagesCount inclusive, adding sortType for
    /// type 1 only, with the same keys ApiLevelFeed builds.
    /// </summary>
    public void ClearAllCache(int type, int startPage, int pagesCount, int sortType)
    {
        UserInfo userInfo = LoginHelper.GetLoginUserInfo();
        for (int i = startPage; i <= pagesCount; i++)
        {
            HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
            .Path("level/lists")
            .Param("userId", userInfo == null ? "0" : userInfo.Id)
            .Param("type", type)
            .Param("page", i);
            if (type == 1)
            {
                httpClientBuilder.Param("sortType", sortType);
            }
            ClearCache(httpClientBuilder);
        }
    }

}
