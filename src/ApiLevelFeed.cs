using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

/// <summary>
/// Fetches one page of the level feed for a given type and parses the response into a page list.
/// ClearAllCache rebuilds the same query keys to drop cached pages.
/// </summary>
public class ApiLevelFeed : BaseAPI {

	public ApiLevelFeed(GameObject gameObject) : base (gameObject) {
		IsSaveCache = true;
		// 15 mins
		Expired = 60 * 15;
	}

	public void Request(int type, int page, bool forceRequest = false, int sortType = 0) {
		ForceRequest = forceRequest;

		UserInfo userInfo = LoginHelper.GetLoginUserInfo();
		HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
			.Path("level/lists")
			.Param("userId", userInfo == null ? "0":userInfo.Id)
			.Param("type", type)
			.Param("page", page)
			.Method(HttpMethod.Get);
		// Only type 1 sends sortType and switches IsSaveCache on; other types switch it off on
		// this instance.
		if (type == 1) {
			// type = 1, new, sortType add no_save
			httpClientBuilder.Param("sortType", sortType);
			IsSaveCache = true;
		} else {
			IsSaveCache = false;
		}
		SendRequest(httpClientBuilder);
	}

	/// <summary>
	/// Reads data.pageCount, data.sortType and data.lists from the response into a
	/// PhotoFeedModelList.
	/// </summary>
	public static PhotoFeedModelList ParseResponse(string data) {
		JSONNode jsonNode = JSONNode.Parse(data);
		PhotoFeedModelList photoFeedModelList = new PhotoFeedModelList();
		photoFeedModelList.PagesCount = jsonNode["data"]["pageCount"];
		photoFeedModelList.SortType = jsonNode["data"]["sortType"];
		photoFeedModelList.PhotoFeedModels = PhotoFeedModel.CreateModelList(jsonNode["data"]["lists"]);
		return photoFeedModelList;
	}

	public void ClearAllCache(int type, int startPage, int pagesCount, int sortType) {
		UserInfo userInfo = LoginHelper.GetLoginUserInfo();
		// Both bounds are inclusive: startPage 2 and pagesCount 4 clear pages 2, 3 and 4;
		// startPage above pagesCount clears nothing.
		for (int i = startPage; i <= pagesCount; i++) {
			// The params mirror Request, including sortType for type 1 only, so each cache key
			// matches the one Request produced.
			HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
			.Path("level/lists")
			.Param("userId", userInfo == null ? "0":userInfo.Id)
			.Param("type", type)
			.Param("page", i);
			if (type == 1) {
				httpClientBuilder.Param("sortType", sortType);
			}
			ClearCache(httpClientBuilder);
		}
	}

}
