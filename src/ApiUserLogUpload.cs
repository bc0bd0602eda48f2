using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

/// <summary>
/// Records a counter event of a given type for a level.
/// </summary>
public class ApiUserLogUpload : BaseAPI {

	public ApiUserLogUpload(GameObject gameObject) : base(gameObject) {

	}

	public void Request(int type, string levelId) {
		HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
			.Path("counter/upload")
			.Param("id", levelId)
			.Param("type", type)
			.Method(HttpMethod.Get);
		UserInfo userInfo = LoginHelper.GetLoginUserInfo();
		// The userId parameter is left out when nobody is logged in, unlike the other requests,
		// which send "0".
		if (userInfo != null) {
			httpClientBuilder.Param("userId", userInfo.Id);
		}
		SendRequest(httpClientBuilder);	
	}
}
