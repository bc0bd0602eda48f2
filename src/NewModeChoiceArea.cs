/*
 * Dress-up choice level. Each of four Change methods marks one answer matched and flies a copy of
 * the chosen sprite to a target with a particle burst. It then swaps the matching body part and
 * advances the face sprite. The level is won once every answer is matched.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewModeChoiceArea : LevelArea
{
    public Button legsBtn;
    public Button headBtn;
    public Button faceBtn;
    public Button bodyBtn;

    public Image legs;
    public Image head;
    public Image face;
    public Image body;

    public Sprite womanLeg;
    public Sprite womanHead;
    public Sprite womanBody;
    public Sprite[] manFaces;
    public Sprite[] womanFaces;

    public Image imagePrefab;

    public Transform[] targetsPos;

    Canvas canvas;

    NewModePictureAnswer[] answers;

    bool isOver;

    bool isMakeUp;

    int finishCount;

    // Use this for initialization
    void Start ()
    {
        // ShowChange puts its flying image under this canvas, so Start must run before any change.
        canvas = GetComponentInParent<Canvas>();
    }

    public void ChangePants(Sprite sprite)
    {
        legsBtn.interactable = false;
        ShowChange(legsBtn, sprite, 0, legs, womanLeg);
    }

    public void ChangeClothes(Sprite sprite)
    {
        bodyBtn.interactable = false;
        ShowChange(bodyBtn, sprite, 1, body, womanBody);
    }

    public void ChangeFace(Sprite sprite)
    {
        faceBtn.interactable = false;
        isMakeUp = true;
        ShowChange(faceBtn, sprite, 2, null, null);
    }

    public void ChangeHair(Sprite sprite)
    {
        headBtn.interactable = false;
        ShowChange(headBtn, sprite, 3, head, womanHead);
    }

    /// <summary>
    /// index selects both the answer and the target (0 legs, 1 body, 2 face, 3 hair), so answers
    /// and targetsPos need at least four entries.
    /// </summary>
    void ShowChange(Button button, Sprite sprite, int index, Image change, Sprite changeSprite)
    {
        answers[index].Matched = true;
        var temp = Instantiate(imagePrefab, canvas.transform);
        temp.gameObject.transform.position = button.gameObject.transform.position;
        temp.sprite = sprite;
        temp.SetNativeSize();

        var effectPrefab = Resources.Load<GameObject>("Prefabs/Effects/ClueBoom");
        var effectObj = Instantiate(effectPrefab);
        effectObj.transform.position = new Vector3(targetsPos[index].position.x, targetsPos[index].position.y, 0);
        var effects = effectObj.GetComponentsInChildren<ParticleSystem>();
        // The particles are stopped when spawned and only played once the flying image arrives.
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].Stop();
        }
        // Random.Range with int bounds excludes the upper bound, so each path shape has an even
        // chance.
        var moveType = UnityEngine.Random.Range(0, 2) == 1 ? ParticleMoveType.Type_Star : ParticleMoveType.Type_Triangle;
        var paths = GetMovePath.GetDiamondMovePath(temp.gameObject.transform.position, new Vector3(targetsPos[index].position.x, targetsPos[index].position.y, 0), moveType);
        var target = temp.GetComponent<RectTransform>();
        Sequence s = DOTween.Sequence();
        // The scale runs alongside the one-second path; a 0.3 pause and a 0.2 fade follow, so the
        // flight lasts 1.5 seconds.
        s.Append(target.DOScale(1.5f, 0.5f))
             .Join(target.DOPath(paths.ToArray(), 1f, PathType.Linear, PathMode.Full3D))
             .AppendInterval(0.3f).Append(temp.DOFade(0, 0.2f))
             .OnComplete(() => {
                 Destroy(temp.gameObject);
                 for (int i = 0; i < effects.Length; i++)
                 {
                     effects[i].Play();   
                 }
                 if (change)
                 {
                     change.sprite = changeSprite;
                 }
                 Sprite sp;
                 // isMakeUp is read when the flight completes, so once ChangeFace is called every
                 // later completion uses womanFaces. finishCount indexes the chosen array, which
                 // needs one sprite per completed change.
                 if(isMakeUp){
                     sp = womanFaces[finishCount];
                 }else{
                     sp = manFaces[finishCount];
                 }
                 face.sprite = sp;
                 finishCount++;
             });
        // The win check runs when the flight starts; the 1.5-second delay in CheckIfWin equals the
        // flight length.
        CheckIfWin();
    }

    public void SetAnswers(int levelId, NewModePictureAnswer[] answers)
    {
        this.answers = answers;
    }

    void CheckIfWin()
    {
        // isOver makes the win event fire at most once.
        if (isOver)
        {
            return;
        }
        if (answers.All(x => x.Matched))
        {
            isOver = true;
            Timer.Schedule(1.5f, () =>
            {
                GameEvents.GameWinEvent.Invoke();
            }, this);
        }
    }

}
