/*
 * A single grid cell that shows one feed model's author, counts, preview and avatar, and forwards
 * clicks to the owning list. Like and share buttons update the user's favourites and report
 * events. A liked heart is changed optimistically, with a short fade and particle effect.
 */
using System;
using System.Threading;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PhotoFeedCell : MonoBehaviour
{
    public WebRawImage previewImage;
    public WebRawImage avatarImage;
    public Text authorText;
    public GameObject hotTag;
    public Text likeText;
    public Text playersText;

    [Space(20)]
    public Image likeImage;
    public Sprite likeSprite;
    public Sprite unlikeSprite;
    public ParticleSystem likeParticle;
    private PhotoFeedModel feedModel;
    private Action<PhotoFeedModel> onClickAction;

    public void SetFeedModel(PhotoFeedModel model)
    {
        // The list re-initialises every visible cell on each scroll change. This field-by-field
        // struct comparison skips rebinding, and image reloading, when the model has not changed.
        if (feedModel.Equals(model))
        {
            return;
        }

        feedModel = model;
        authorText.text = model.AuthorName;
        likeText.text = $"{ Utility.FormatNumber(model.LikeCount)}";
        playersText.text = $"{Utility.FormatNumber(model.PlayCount)}";

        if (UserFav.Instance.IsLike(model.LevelID))
            likeImage.sprite = likeSprite;
        else
            likeImage.sprite = unlikeSprite;

        previewImage.SetWebSprite(model.PreviewImage1URL);
        avatarImage.SetWebSprite(model.AvatarImageURL);
    }

    public void SetIsHot(bool isHot)
    {
        hotTag.SetActive(isHot);
    }

    public void SetCellClickListener(Action<PhotoFeedModel> onCellClicked)
    {
        onClickAction = onCellClicked;
    }

    public void OnClick()
    {
        SoundManager.ClickSound();
        if (onClickAction != null)
        {
            onClickAction(feedModel);
        }
    }

    public void OnShareClick()
    {
        SoundManager.ClickSound();
        Timer.Schedule(0.3f, () => { PlatformUtils.ShareLevel(feedModel.LevelID); }, this);
        PlatformUtils.ReportEvent("online", "share_list", feedModel.LevelID);
    }

    public void OnLikeClick()
    {
        SoundManager.ClickSound();

        // The display is optimistic: unliking shows the model's stored count, and liking shows
        // that count plus one; the model itself is not changed.
        if (UserFav.Instance.IsLike(feedModel.LevelID))
        {
            ChangeHeart(Dislike);
            SetLikeCount(feedModel.LikeCount);
            UserFav.Instance.DeleteLike(feedModel.LevelID);
            PlatformUtils.ReportEvent("online", "dislike", feedModel.LevelID);
        }
        else
        {
            ChangeHeart(Liking);
            SetLikeCount(feedModel.LikeCount + 1);
            UserFav.Instance.SaveLikesAndUpload(feedModel.LevelID, gameObject);
            PlatformUtils.ReportEvent("online", "like", feedModel.LevelID);
        }
    }

    private void SetLikeCount(int count)
    {
        likeText.text = $"{ Utility.FormatNumber(count)}";
    }

    public void Liking()
    {
        likeImage.sprite = likeSprite;

        if (likeParticle != null)
        {
            likeParticle.gameObject.SetActive(true);
            Timer.Schedule(1f, () => { likeParticle.gameObject.SetActive(false); }, this);
        }
    }

    public void Dislike()
    {
        likeImage.sprite = unlikeSprite;
    }

    private void ChangeHeart(Action changeState)
    {
        // The heart fades to 0.1 alpha over 0.25 s, the sprite is swapped at the midpoint, then it
        // fades back over 0.25 s.
        DOTween.Sequence().Append(likeImage.DOFade(0.1f, 0.25f)).AppendCallback(() => { changeState?.Invoke(); })
            .Append(likeImage.DOFade(1, 0.25f));
    }
}
