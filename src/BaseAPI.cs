/*
 * The base of the Api* requests. SendRequest sends a HttpClientBuilder's request on a coroutine of
 * the GameObject given to the constructor and answers OnSuccess with the body when the server's
 * envelope has code 0, else OnError. With IsSaveCache a successful body is kept in a file for
 * Expired seconds; while it is kept it goes to OnCacheRestore instead of a new request, unless
 * ForceRequest is set.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class BaseAPI {

	const string CacheDir = "HttpCache";

	public Action<string> OnSuccess;
	public Action<string> OnError;
	public Action<string> OnCacheRestore;

	GameObject gameObject;

	public BaseAPI(GameObject gameObject) {
		this.gameObject = gameObject;
	}

	public bool IsSaveCache { get; set; }

	// Seconds a kept answer stays valid.
	public int Expired { get; set; }

	public bool ForceRequest { get; set; }

	// Run just before the request is built, so a subclass can add its body.
	public Action OnPost { get; set; }

	public void SendRequest(HttpClientBuilder httpClientBuilder) {
		if (IsSaveCache && !ForceRequest) {
			string cache = ReadCache(httpClientBuilder);
			if (cache != null) {
				if (OnCacheRestore != null) {
					OnCacheRestore(cache);
				}
				return;
			}
		}
		if (OnPost != null) {
			OnPost();
		}
		BaseAPIRunner.Get(gameObject).StartCoroutine(Send(httpClientBuilder));
	}

	public void ClearCache(HttpClientBuilder httpClientBuilder) {
		string path = CachePath(httpClientBuilder);
		if (File.Exists(path)) {
			File.Delete(path);
		}
	}

	IEnumerator Send(HttpClientBuilder httpClientBuilder) {
		UnityWebRequest request = httpClientBuilder.Build();
		yield return request.SendWebRequest();

		if (request.isNetworkError || request.isHttpError) {
			Debug.Log(httpClientBuilder.Url + " " + request.error);
			Error(request.error);
			yield break;
		}
		string text = request.downloadHandler.text;
		JSONNode json = JSONNode.Parse(text);
		if (json["code"].AsInt != 0) {
			Debug.Log(httpClientBuilder.Url + " " + json["msg"]);
			Error(json["msg"]);
			yield break;
		}
		if (IsSaveCache) {
			SaveCache(httpClientBuilder, text);
		}
		if (OnSuccess != null) {
			OnSuccess(text);
		}
	}

	void Error(string error) {
		if (OnError != null) {
			OnError(error);
		}
	}

	string ReadCache(HttpClientBuilder httpClientBuilder) {
		string path = CachePath(httpClientBuilder);
		if (!File.Exists(path) || (DateTime.UtcNow - File.GetLastWriteTimeUtc(path)).TotalSeconds >= Expired) {
			return null;
		}
		return File.ReadAllText(path);
	}

	void SaveCache(HttpClientBuilder httpClientBuilder, string text) {
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, CacheDir));
		File.WriteAllText(CachePath(httpClientBuilder), text);
	}

	static string CachePath(HttpClientBuilder httpClientBuilder) {
		byte[] hash;
		using (MD5 md5 = MD5.Create()) {
			hash = md5.ComputeHash(Encoding.UTF8.GetBytes(httpClientBuilder.CacheKey));
		}
		return Path.Combine(Application.persistentDataPath, CacheDir, BitConverter.ToString(hash).Replace("-", ""));
	}
}
