/*
 * Converts screen height into canvas units by dividing it by screen width over the scaler's
 * reference width.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * 获取横竖屏的时候的屏幕尺寸
 */
public class ScreenSize {
	public ScreenSize() {
	}

	public static float GetHeight(CanvasScaler canvasScaler)
	{
		float referenceWidth = canvasScaler.referenceResolution.x;
		float scale = Screen.width / referenceWidth;
		return Screen.height / scale;
	}
}
