using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

/// <summary>
/// Uploads a player-made level as a multipart POST with two picture files and the level config.
/// AddPics must be called before Request, because the body is built from the stored paths. Request
/// hands OnAsyncPost to the base class as OnPost.
/// </summary>
public class ApiUploadLevel : BaseAPI {

	string pic1Path;
	string pic2Path;
	JSONArray levelConfig;
	HttpClientBuilder httpClientBuilder;

	public ApiUploadLevel(GameObject gameObject, JSONArray levelConfig) : base(gameObject) {
		IsSaveCache = false;
		this.levelConfig = levelConfig;
	}

	public void AddPics(string pic1Path, string pic2Path) {
		this.pic1Path = pic1Path;
		this.pic2Path = pic2Path;
	}

	public void Request() {
		httpClientBuilder = new HttpClientBuilder()
			.Method(HttpMethod.Post)
			.Path("level/upload");
		// Assigned before SendRequest so the base class has the hook that builds the multipart
		// body.
		OnPost = OnAsyncPost;
		SendRequest(httpClientBuilder);	
	}

	void OnAsyncPost() {
		int tick0 = TimeUtil.GetCurrentUnixTimeStamp();

		// Upload users post under LoginHelper.SpecifyUserId; other users post under their own id,
		// or "1" when logged out.
		httpClientBuilder.MultiPartBody(new MultipartFormDataSection("userId", LoginHelper.isUploadUser ? XiaoBian() : GetUserId()));
		// Each picture is read fully into memory and keeps its file name; its content type comes
		// from the extension.
		httpClientBuilder.MultiPartBody(new MultipartFormFileSection("file1", File.ReadAllBytes(pic1Path), new FileInfo(pic1Path).Name, ContentTypeUtil.GetFileContentType(pic1Path)));
		httpClientBuilder.MultiPartBody(new MultipartFormFileSection("file2", File.ReadAllBytes(pic2Path), new FileInfo(pic2Path).Name, ContentTypeUtil.GetFileContentType(pic2Path)));
		httpClientBuilder.MultiPartBody(new MultipartFormDataSection("ext", levelConfig.ToString()));
		// Only upload users send status "1".
		if (LoginHelper.isUploadUser) {
			httpClientBuilder.MultiPartBody(new MultipartFormDataSection("status", "1"));
		}
		Debug.Log("duration:" + (TimeUtil.GetCurrentUnixTimeStamp() - tick0));
	}

	public static string XiaoBian(){
		return LoginHelper.SpecifyUserId;
	}

	public static string GetUserId() {
		UserInfo userInfo = LoginHelper.GetLoginUserInfo();
		if (userInfo == null) return "1"; // XiaoBian's id
		return userInfo.Id;
	}
}
