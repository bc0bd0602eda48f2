using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class DirectMoving : MonoBehaviour
{

    [Tooltip("Moving speed on Y axis in local space")]
    public float speed;
    public float verticalSize; //垂直方向大小，如果是水平移动，则为水平方向大小.

    RectTransform rect;
    // Start is called before the first frame update
    void Start()
    {
        rect = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x - Time.deltaTime * speed, rect.anchoredPosition.y);

        //向左移动.
        if (rect.anchoredPosition.x < -verticalSize)
        {
            RepositionBackground();
        }
    }

    void RepositionBackground()
    {
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x + verticalSize, rect.anchoredPosition.y);
    }
}
