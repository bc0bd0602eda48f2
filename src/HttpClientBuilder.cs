/*
 * Describes one request to the game's server: a path under BaseUrl, query params in the order
 * added, the method, and a raw body or multipart sections for a POST. Build makes the
 * UnityWebRequest; CacheKey is the path and params without the method.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

public class HttpClientBuilder {

	const string DefaultBaseUrl = "http://127.0.0.1:8080/";

	static string baseUrl;

	string path = "";
	List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
	HttpMethod method = HttpMethod.Get;
	string body;
	string contentType;
	List<IMultipartFormSection> multiPartBody = new List<IMultipartFormSection>();

	/// <summary>
	/// The server address every path is relative to. Read at first use from GAME_SERVER_URL.
	/// </summary>
	public static string BaseUrl {
		get {
			if (baseUrl == null) {
				string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
				BaseUrl = string.IsNullOrEmpty(url) ? DefaultBaseUrl : url;
			}
			return baseUrl;
		}
		set {
			baseUrl = value != null && !value.EndsWith("/") ? value + "/" : value;
		}
	}

	public HttpClientBuilder Path(string path) {
		this.path = path;
		return this;
	}

	public HttpClientBuilder Param(string key, string value) {
		parameters.Add(new KeyValuePair<string, string>(key, value));
		return this;
	}

	public HttpClientBuilder Param(string key, int value) {
		return Param(key, value.ToString());
	}

	public HttpClientBuilder Method(HttpMethod method) {
		this.method = method;
		return this;
	}

	public HttpClientBuilder Body(string body) {
		this.body = body;
		return this;
	}

	public HttpClientBuilder ContentType(string contentType) {
		this.contentType = contentType;
		return this;
	}

	public HttpClientBuilder MultiPartBody(IMultipartFormSection section) {
		multiPartBody.Add(section);
		return this;
	}

	public string CacheKey {
		get {
			string query = Query();
			return query.Length == 0 ? path : path + "?" + query;
		}
	}

	public string Url {
		get { return BaseUrl + CacheKey; }
	}

	public UnityWebRequest Build() {
		if (method == HttpMethod.Get) {
			return UnityWebRequest.Get(Url);
		}
		if (body == null) {
			return UnityWebRequest.Post(Url, multiPartBody);
		}
		UnityWebRequest request = new UnityWebRequest(Url, "POST");
		request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
		request.downloadHandler = new DownloadHandlerBuffer();
		if (contentType != null) {
			request.SetRequestHeader("Content-Type", contentType);
		}
		return request;
	}

	string Query() {
		StringBuilder query = new StringBuilder();
		for (int i = 0; i < parameters.Count; i++) {
			if (i > 0) {
				query.Append("&");
			}
			query.Append(Uri.EscapeDataString(parameters[i].Key));
			query.Append("=");
			query.Append(Uri.EscapeDataString(parameters[i].Value ?? ""));
		}
		return query.ToString();
	}
}
