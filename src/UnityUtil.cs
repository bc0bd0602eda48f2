/*
 * Helpers for a Graphic's alpha and colour, and for aspect-fit sizing of an Image.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UnityUtil
{
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        // Color is a struct, so it is copied, changed and assigned back; setting graphic.color.a
        // directly would not compile.
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    public static void SetColor(Graphic graphic, Color color, float alpha)
    {
        color.a = alpha;
        graphic.color = color;
    }

    public static void SetColor(this Graphic graphic, string htmlColor)
    {
        Color color;
        // A string that cannot be parsed leaves the colour unchanged.
        if (ColorUtility.TryParseHtmlString(htmlColor, out color))
        {
            graphic.color = color;
        }
    }

    // Sizes the image to its sprite's aspect ratio, as large as fits in width x height
    public static void AspectFitSize(Image image, float width, float height)
    {
        if (image.sprite == null)
        {
            return;
        }
        Rect rect = image.sprite.rect;
        // For a 200x100 sprite in a 100x100 box, scale = min(0.5, 1) = 0.5, giving 100x50.
        float scale = Mathf.Min(width / rect.width, height / rect.height);
        image.rectTransform.sizeDelta = new Vector2(rect.width * scale, rect.height * scale);
    }
}
