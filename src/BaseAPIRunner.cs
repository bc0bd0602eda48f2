/*
 * An empty component BaseAPI adds to the GameObject it is given, to run its requests as coroutines
 * there. The requests stop with that GameObject.
 */
using UnityEngine;

public class BaseAPIRunner : MonoBehaviour {

	public static BaseAPIRunner Get(GameObject gameObject) {
		BaseAPIRunner runner = gameObject.GetComponent<BaseAPIRunner>();
		if (runner == null) {
			runner = gameObject.AddComponent<BaseAPIRunner>();
		}
		return runner;
	}
}
