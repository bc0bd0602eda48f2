/*
 * Shows a hint bubble with text above a tapped spot. SetHintInfo shows the bubble, moves it to the
 * tap's x, pulls it back inside the screen edges and then places the arrow at the tap's x. Update
 * hides the bubble on any press that is not over UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameHintInfo : MonoBehaviour {
    [SerializeField]
    private Text info;
    [SerializeField]
    private RectTransform arrow;

    private RectTransform rect;
    private Camera mainCamera;

    private void Awake()
    {
        mainCamera = Camera.main;
        rect = GetComponent<RectTransform>();
    }

    /// <summary>
    /// 设置提示信息
    /// </summary>
    /// <param name="str">提示信息</param>
    /// <param name="pos">点击的位置</param>
    public void SetHintInfo(string str, Vector2 pos)
    {
        this.gameObject.SetActive(true);

        info.text = str;

        // pos.x is used as a world x, the same space as the ScreenToWorldPoint results in
        // CheckIsOutScreen.
        CustomUtil.SetPositionX(rect.transform, pos.x);
        CheckIsOutScreen();
        // The arrow is placed after the clamp, so it still points at the tap when the bubble has
        // been shifted.
        CustomUtil.SetPositionX(arrow.transform, pos.x);
    }

    /// <summary>
    /// 检查是否超出边界
    /// </summary>
    private void CheckIsOutScreen()
    {
        float dis;
        // A result of -1 moves the bubble to the left edge and 1 to the right edge; any other
        // result leaves it in place.
        int dir = CustomUtil.IsOutScreen(rect, mainCamera, out dis);
        if (dir == -1)
        {
            // The bubble's centre is set half its width plus 20 px from the left edge: a width of
            // 300 puts the centre at screen x 170.
            Vector3 pos = mainCamera.ScreenToWorldPoint(new Vector2(rect.sizeDelta.x / 2 + 20, 0));
            CustomUtil.SetPositionX(transform, pos.x);
        }
        else if (dir == 1)
        {
            // Mirrors the left case: with Screen.width 1080 and a width of 300, the centre goes to
            // screen x 910.
            Vector3 pos = mainCamera.ScreenToWorldPoint(new Vector2(Screen.width - rect.sizeDelta.x / 2 - 20, 0));
            CustomUtil.SetPositionX(transform, pos.x);
        }
    }

    private void Update()
    {
        // Presses over UI are ignored, so taps on the bubble or on buttons do not hide it.
        if (Input.GetMouseButtonDown(0) && !CustomUtil.IsPointerOverGameObject())   //点击屏幕其他空白处，隐藏
        {
            Hide();
        }
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
