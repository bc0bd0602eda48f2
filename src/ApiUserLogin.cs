using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

/// <summary>
/// Logs a user in by posting a JSON body built from UserInfo.
/// </summary>
public class ApiUserLogin : BaseAPI {

	public ApiUserLogin(GameObject gameObject) : base(gameObject) {

	}

	public void Request(UserInfo userInfo) {
		HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
			.Method(HttpMethod.Post)
			.Path("user/login")
			.Body(ConvertBody(userInfo))
			.ContentType("application/json");
		SendRequest(httpClientBuilder);	
	}

	public static string ConvertBody(UserInfo userInfo) {
		JSONNode json = new JSONObject();
		json.Add("authType", (int)userInfo.AuthType);
		// A guest body holds only authType, for example {"authType":n}. Other auth types also send
		// the third-party id, names, picture and email.
		if (userInfo.AuthType != AuthType.Guest) {
			json.Add("uniqId", userInfo.ThirdPartyUserId);
			json.Add("firstName", userInfo.FirstName);
			json.Add("lastName", userInfo.LastName);
			json.Add("profileUrl", userInfo.Picture);
			json.Add("email", userInfo.Email);
		}
		Debug.Log("Upload body:" + json.ToString());
		return json.ToString();
	}

}
