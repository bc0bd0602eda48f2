using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

/// <summary>
/// Fetches details for a set of level ids in a single request.
/// </summary>
public class ApiLevelList : BaseAPI {

	public ApiLevelList(GameObject gameObject) : base (gameObject) {
		
	}

	public void Request(List<string> levelIdList) {


		StringBuilder stringBuilder = new StringBuilder();
		// Joins ids with commas and no trailing separator: ["a","b","c"] becomes "a,b,c"; an empty
		// list sends an empty id parameter.
		for (int i = 0; i < levelIdList.Count; i++) {
			if (i > 0) {
				stringBuilder.Append(",");
			}	
			stringBuilder.Append(levelIdList[i]);	
		}

		UserInfo userInfo = LoginHelper.GetLoginUserInfo();
		HttpClientBuilder httpClientBuilder = new HttpClientBuilder()
			.Path("level/localLists")
			.Param("userId", userInfo == null ? "0":userInfo.Id)
			.Param("id", stringBuilder.ToString())
			.Method(HttpMethod.Get);
		SendRequest(httpClientBuilder);	
	}
}
