/*
 * Fetches one level's details by id and caches them for a day.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ApiPlayInfo : BaseAPI {

	public ApiPlayInfo(GameObject gameObject) : base (gameObject) {
		IsSaveCache = true;
		// 24*60*60 = 86400, one day in the same unit as the feed's 15-minute 900.
		Expired = 24 * 60 * 60;
	}

	public void Request(string id) {
		HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
			.Path("level/details")
			.Param("id", id)
			.Method(HttpMethod.Get);
		SendRequest(httpClientBuilder);
	}
}
