/*
 * Requests the daily-challenge list page by page without storing it in the cache.
 */
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

public class ApiDailyChallenge : BaseAPI {

	public ApiDailyChallenge(GameObject gameObject) : base (gameObject) {
		IsSaveCache = false;
		// 60*60*6 = 21600, six hours in the same unit as the feed's 60*15 = 15 minutes.
		Expired = 60  * 60 * 6;
	}

	public void Request(int page, bool forceRequest = false) {
		ForceRequest = forceRequest;

		UserInfo userInfo = LoginHelper.GetLoginUserInfo();
		HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
			.Path("level/dailyLists")
			.Param("userId", userInfo == null ? "0":userInfo.Id)
			.Param("page",page)
			.Method(HttpMethod.Get);
		SendRequest(httpClientBuilder);
	}
}
