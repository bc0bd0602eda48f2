/*
 * Sets orthographic size from screen aspect so a 0.5625-aspect view of size 9.6 keeps its width.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ResizeCamera : MonoBehaviour {
	Camera myCamera;

	void Awake () {
		myCamera = GetComponent<Camera>();
		float unityWidth = 0.5625f;
		float realWidth = (float)Screen.width / Screen.height;
		myCamera.orthographicSize = unityWidth / realWidth * 9.6f;
	}
}
