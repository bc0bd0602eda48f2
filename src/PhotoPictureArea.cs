/*
 * Shows an online photo level's picture sized to this area and places the online-style correct
 * mark on found answers.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoPictureArea : PictureArea
{
    [SerializeField]
    private GameObject online_correct;

    [SerializeField]
    private GameObject online_good;

    public void SetPicture(Texture picture, PictureAnswer[] answers)
    {
        rawImage.texture = picture;
        SetProportion(rawImage);
        this.answers = answers;
    }

    /// <summary>
    /// Fits the texture's aspect ratio into this component's own rect size, resizing only the
    /// image: wide images keep the area height, others keep its width; e.g. a 400x300 area with an
    /// 800x400 texture gives 600x300.
    /// </summary>
    private void SetProportion(RawImage rawImage)
    {
        Vector2 originSize = GetComponent<RectTransform>().sizeDelta;
        rawImage.SetNativeSize();
        RectTransform rectTransform = rawImage.GetComponent<RectTransform>();
        if (rectTransform.sizeDelta.x > rectTransform.sizeDelta.y)
        {
            rectTransform.sizeDelta = new Vector2(originSize.y / (rectTransform.sizeDelta.y / rectTransform.sizeDelta.x), originSize.y);
        }
        else
        {
            rectTransform.sizeDelta = new Vector2(originSize.x, rectTransform.sizeDelta.y / rectTransform.sizeDelta.x * originSize.x);
        }
    }

    protected override GameObject CreateCorrectMark(Vector2 position)
    {
        // The mark is a child of the image, so its anchored position is read in the image's local
        // space.
        GameObject correctMark = Instantiate(online_correct, rawImage.transform);
        correctMark.GetComponent<RectTransform>().anchoredPosition = position;
        TouchCorrect touchCorrect = correctMark.GetComponent<TouchCorrect>();
        if (null != touchCorrect)
            touchCorrect.AniamtionEnd();
        return correctMark.gameObject;
    }
}
