/*
 * Shows a photo level's two pictures with their answers, gives hints, and swaps in a new pair of
 * picture areas for the next level. SetBattleMatch binds the serialized up and down areas to the
 * base class's upArea and downArea and fills them from the level config. NextLevel builds fresh
 * areas from the prefab, loads the level into them, then animates from the old pair to the new one
 * and destroys the old pair in the animation's callback.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class PhotoGameArea : GameArea
{
    [SerializeField]
    private PhotoPictureArea upPicArea;
    [SerializeField]
    private PhotoPictureArea downPicArea;
    [SerializeField]
    private PhotoPictureArea picAreaPrefab;

    private PictureAnswer[] upAnswers;
    private PictureAnswer[] downAnswers;

    public void SetBattleMatch(LevelResConfig levelConfig)
    {
        // A null config leaves the current pictures and answers in place.
        if (levelConfig == null)
            return;

        upArea = upPicArea;
        downArea = downPicArea;

        upAnswers = levelConfig.GenerateAnswers(0);
        downAnswers = levelConfig.GenerateAnswers(1);

        upPicArea.SetPicture(levelConfig.Textures[0], upAnswers);
        downPicArea.SetPicture(levelConfig.Textures[1], downAnswers);
    }

    public override AnswerPosition ShowHint()
    {
        PictureAnswer answer = null;
        int index = 0;
        // Finds the first unmatched up answer; index ends one past its position, e.g. the third
        // answer gives index 3 and hintIndex 2.
        foreach (PictureAnswer item in upAnswers)
        {
            index++;

            if (!item.Matched)
            {
                answer = item;
                break;
            }
        }

        // Every up answer matched means no hint, returned as null.
        if (answer == null)
        {
            return null;
        }

        int hintIndex = index - 1;

        // Both areas zoom to the up answer's position, but the hint marker goes on only one
        // picture; the int Random.Range excludes 2, so either picture is picked with equal chance.
        Vector3 upHightPos = upArea.ZoomIn(answer.Position);
        Vector3 downHightPos = downArea.ZoomIn(answer.Position);
        Vector3 returnPos;
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            upArea.ShowHint(upAnswers[hintIndex].Position, true);
            returnPos = upHightPos;
        }
        else
        {
            downArea.ShowHint(downAnswers[hintIndex].Position, true);
            returnPos = downHightPos;

        }
        // The index returned is 1-based, unlike hintIndex.
        return new AnswerPosition(returnPos, index);
    }

    public void NextLevel(LevelResConfig levelConfig, Action callback)
    {

        // The old rects are kept so the animation can move them out and the callback can destroy
        // them afterwards.
        RectTransform oldUpAreaRect = upPicArea.GetComponent<RectTransform>();
        RectTransform oldDownRect = downPicArea.GetComponent<RectTransform>();

        //销毁槽点
        DestroyCorrect(upPicArea.GetCorrects());
        DestroyCorrect(downPicArea.GetCorrects());
        //创建图片区域新GameObject
        upPicArea = Instantiate(picAreaPrefab, upPicArea.transform.parent);
        downPicArea = Instantiate(picAreaPrefab, downPicArea.transform.parent);
        //获取Rect
        RectTransform upRect = upPicArea.GetComponent<RectTransform>();
        RectTransform downRect = downPicArea.GetComponent<RectTransform>();
        //设置坐标
        upRect.anchoredPosition = ChallengeLevelAnimation.GetAnchoredPosiotion(upRect);
        // The down area starts at the mirror of the up area's start position.
        downRect.anchoredPosition = -upRect.anchoredPosition;
        //加载题目
        SetBattleMatch(levelConfig);
        //销毁旧的图片区域
        callback += () =>
        {
            UnityEngine.GameObject.Destroy(oldUpAreaRect.gameObject);
            UnityEngine.GameObject.Destroy(oldDownRect.gameObject);
        };
        //转场动画
        ChallengeLevelAnimation.ShowAnimation(oldUpAreaRect, oldDownRect, upRect, downRect, callback);
    }

    private void DestroyCorrect(List<GameObject> corrects)
    {
        corrects.ForEach(p => { UnityEngine.GameObject.Destroy(p.gameObject); });
    }
}
