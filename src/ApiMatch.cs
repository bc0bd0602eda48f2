/*
 * Requests match data for the fixed userId "1" and stores it in the cache.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.Networking;

public class ApiMatch : BaseAPI {
	public ApiMatch(GameObject gameObject) : base (gameObject) {
		IsSaveCache = true;
	}

	public void Request() {
		HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
		.Path("user/match")
		.Param("userId", "1") // xiaobian
		.Method(HttpMethod.Get);

		SendRequest(httpClientBuilder);
	}
}
