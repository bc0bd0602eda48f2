/*
 * Drives the photo level editor: the player picks an up and a down picture, marks answers, then
 * saves by cropping, compressing and uploading both images with the answer positions. A container
 * button records its slot in index and selectPicture, blocks the other button and opens the
 * picture dialog; the selection event loads the file into that slot, and once both paths exist the
 * answer builders unlock. Save logs in if needed, then crops; each compressed-image event is
 * counted and the second sends the upload. On first entry a tutorial walks the same steps with
 * built-in textures.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using System.Collections.Generic;

public class PhotoEditorGameArea : MonoBehaviour
{
    [SerializeField]
    private RawImage upPictureArea, downPictureArea;
    [SerializeField]
    private AnswerBuild upAnswerBuild, downAnswerBuild;
    [SerializeField]
    private Button upContainerButton, downContainerButton;
    private RawImage selectPicture;
    private LevelGen levelGen;
    private string[] paths;
    private Button[] buttons;
    /// <summary>
    /// Slot being filled: 0 for up, 1 for down; it indexes both paths and buttons.
    /// </summary>
    private int index=0; 
    /// <summary>
    /// Counts ImageCompressedEvent calls since CropImages reset it to 0.
    /// </summary>
    private int compressedCount;
    private string picPath1, picPath2;

    // tutorial 
    [Header("Tutorial")]
    [SerializeField]
    private Texture upTexture, downTexture;
    [SerializeField]
    private Button sendBtn;
    [SerializeField]
    private Transform tutorialAnswer, tutorialParent;
    /// <summary>
    /// The button disabled while the picture dialog is open; ResumeButtonBlock re-enables it when
    /// the dialog closes.
    /// </summary>
    private Button blockBtn;
    protected void Start()
    {

        paths = new string[2];
        levelGen = new LevelGen();

        buttons = new Button[] { upContainerButton, downContainerButton };
        upContainerButton.onClick.AddListener(OnUpLoadUpContainer);
        downContainerButton.onClick.AddListener(OnUpLoadDownContainer);

        GameEvents.PicSelectionEvent.AddListener(GetPicturePath);
        GameEvents.ImageCompressedEvent.AddListener(OnCompress);

        // The tutorial runs while the stored flag is true, and an unset flag counts as true.
        bool firstIn = CPlayerPrefs.GetBool("online_first_editor", true);
        if (firstIn)
        {
            TutoialLogic();
        }
    }
    void OnDestroy()
    {
        GameEvents.PicSelectionEvent.RemoveListener(GetPicturePath);
        GameEvents.ImageCompressedEvent.RemoveListener(OnCompress);
    }
   
    void GetPicturePath(string path)
    {
        LoadingDialog2.StartLoading();
        Debug.Log("SelectPic>>>>>>>>>>>>: GetPicturePath start....");
        int curTs = Utils.TimeUtil.GetCurrentUnixTimeStamp();
        // Without a chosen slot, the path is neither stored nor loaded.
        if (null != selectPicture)
        {
            paths[index] = path;
            LoadAssetManager.Instance.LoadPicAsset(selectPicture, path, this, image =>
            {

                // Uses the texture the asset load placed on selectPicture rather than the
                // callback's argument.
                CutCallBack(selectPicture.texture);

            });
        }
        Debug.Log("Set pic time:" + (Utils.TimeUtil.GetCurrentUnixTimeStamp() - curTs));
    }

    void CutCallBack(Texture texture)
    {
        // Hides the slot's add button by deactivating its parent.
        buttons[index].transform.parent.gameObject.SetActive(false);
        selectPicture.texture = texture;
        SetProportion(selectPicture);

        
        // Both slots need a path; e.g. after picking only the up picture, paths[1] is still null
        // and the builders stay locked.
        if (paths.All(p => !string.IsNullOrEmpty(p)))
        {
            levelGen.SetPictures(paths[0], paths[1]);
            upAnswerBuild.SetPermission(1);
            downAnswerBuild.SetPermission(1);

            if (PhotoEditorController.setStepInfo != null)
            {
                PhotoEditorController.setStepInfo(1);
            }
        }
        LoadingDialog2.EndLoading(false);
 
    }
  
    public void OnUpLoadUpContainer()
    {
        SoundManager.ClickSound();

        ButtonBlock(downContainerButton);
        index = 0;
        selectPicture = upPictureArea;
        PicSelectDialog.ShowDialog(1, ResumeButtonBlock);


        PlatformUtils.ReportEvent("online", "upload", "add_1");
    }
  
    public void OnUpLoadDownContainer()
    {
        SoundManager.ClickSound();

        ButtonBlock(upContainerButton);
        index = 1;
        selectPicture = downPictureArea;
        PicSelectDialog.ShowDialog(2, ResumeButtonBlock);

        PlatformUtils.ReportEvent("online", "upload", "add_2");
    }

    public void Save()
    {
        SoundManager.ClickSound();

        PlatformUtils.ReportEvent("online", "save", "click");

        if (!LoginHelper.IsLoggedIn())
        {
            // On login success the crop starts; on failure only the transition loader is ended.
            UserLoginDialog.Open(
                (userInfo) =>
                {
                    CropImages();
                },
                (error) =>
                {
                    LevelTransitionDialog.EndLoading(false);
                });

            PlatformUtils.ReportEvent("online", "save", "login_first");
        }
        else
        {
            CropImages();
        }
    }

    void CropImages()
    {
        compressedCount = 0;
        // A fresh LevelGen drops answer items added by an earlier save, so a retry after a failed
        // upload does not add them twice.
        levelGen = new LevelGen();
        levelGen.SetPictures(paths[0], paths[1]);
        UploadingDialog.StartLoading();
        // Each crop callback passes its cropped file to the platform compressor, whose result
        // comes back through OnCompress.
        CropImage((path) =>
        {
            PlatformUtils.CompressImage(path);
        }, (path) =>
        {
            PlatformUtils.CompressImage(path);

        });    
    }
    void OnUploadSuccess(string data)
    {
        Debug.Log("Upload response:" + data);
        UploadingDialog.EndLoading(true);
        // The result dialog gets the uploaded level's id and answer positions together with the
        // textures shown on screen.
        LevelResConfig resconfig = levelGen.GetLevelResConfig();
        UploadResultDialog.ShowResult(new LevelResConfig()
        {
            LevelId = resconfig.LevelId,
            ItemsPos = resconfig.ItemsPos,
            Textures=new Texture[] { upPictureArea.texture, downPictureArea.texture }
        }, null);

        PlatformUtils.ReportEvent("online", "save", "success");
    }

    void OnUploadFail(string error)
    {
        Debug.Log("Upload error:" + error);
        UploadingDialog.EndLoading(true);
        // The retry repeats the whole Save, including the login check.
        UploadResultDialog.ShowResult(null, error, () => { Save(); });
        PlatformUtils.ReportEvent("online", "save", "fail_"+ error);
    }
    public void OnCompress(string path)
    {
        compressedCount++;
        Debug.Log("compressedCount:" + compressedCount + " - :" + path);
        // Paths are stored in arrival order, not by slot, so picPath1 is whichever compression
        // finished first.
        if (compressedCount == 1)
        {
            picPath1 = path;
        }
        else if (compressedCount == 2)
        {
            picPath2 = path;
        }
        if (compressedCount == 2)
        {
            List<AnswerItem> upAnswer = upAnswerBuild.getAnswers();
            List<AnswerItem> downAnswer = downAnswerBuild.getAnswers();
            // Answers pair by index, the up builder's i-th with the down builder's i-th, and the
            // loop runs over the up count, so the down builder must hold at least as many.
            for (int i = 0; i < upAnswer.Count; i++)
            {
                levelGen.AddItem(upAnswer[i].rect.anchoredPosition, downAnswer[i].rect.anchoredPosition);
            }
            JSONArray uploadConfig = levelGen.GetUploadConfig();
            ApiUploadLevel uploadLevel = new ApiUploadLevel(gameObject, uploadConfig);
            uploadLevel.AddPics(picPath1, picPath2);
            uploadLevel.OnSuccess = OnUploadSuccess;
            uploadLevel.OnError = OnUploadFail;
            uploadLevel.Request();
        }

    }

    /// <summary>
    /// Fits the texture's native aspect ratio into the image's previous box: wide images keep the
    /// old height, others keep the old width. E.g. a 400x300 box with an 800x400 texture gives
    /// ratio 0.5, so the width is 300 / 0.5 = 600 and the height 300; a 300x600 texture gives 400
    /// wide and 600 / 300 * 400 = 800 high.
    /// </summary>
    protected void SetProportion(RawImage rawImage)
    {
        Vector2 originSize = rawImage.GetComponent<RectTransform>().sizeDelta;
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

    public void CropImage(Action<string> onCropComplete1, Action<string> onCropComplete2)
    {
        FileInfo fileInfo1 = new FileInfo(paths[0]);
        FileInfo fileInfo2 = new FileInfo(paths[1]);

        // Cropped files go to the photo save folder, named crop_ plus the source file name.
        string newPath1 = new FileInfo(PlatformUtils.GetPhotoSavePath() + "/crop_" + fileInfo1.Name).FullName;
        string newPath2 = new FileInfo(PlatformUtils.GetPhotoSavePath() + "/crop_" + fileInfo2.Name).FullName;

        upPictureArea.GetComponent<ImageCrop>().Crop(newPath1, (newPath) =>
         {
             //done
             onCropComplete1(newPath);
             Debug.Log("Crop complete1:" + newPath);
         });

        downPictureArea.GetComponent<ImageCrop>().Crop(newPath2, (newPath) =>
        {
            //done
            onCropComplete2(newPath);
            Debug.Log("Crop complete2:" + newPath);
        });
    }

    #region tutorial

    void TutoialLogic()
    {
        // The first tutorial step highlights the up container and continues in
        // OnTutorialUpBtnClick.
        TargetPositioning(upContainerButton.transform.position, upContainerButton, OnTutorialUpBtnClick);
    }

    void TargetPositioning(Vector2 pos, Button btn = null, Action callBack = null, float alpha = 0.7f)
    {

        TutorialPanel tutorialPanel = TutorialPanel.GetTutorPanel();
        tutorialPanel.transform.SetParent(tutorialParent);
        // After SetParent the panel is the last child; this moves it just below the last child
        // tutorialParent already had.
        tutorialPanel.transform.SetSiblingIndex(tutorialParent.childCount - 2);
        tutorialPanel.SetMask(pos, Vector3.one * 2);
        tutorialPanel.SetClickHand(pos);
        tutorialPanel.SetMaskAlpha(alpha);
        tutorialPanel.SetClickCallBack(btn, callBack);
    }

    void OnTutorialUpBtnClick()
    {
        // The tutorial fills the slots with built-in textures, not the picture dialog, so paths
        // stay empty.
        upContainerButton.transform.parent.gameObject.SetActive(false);
        upPictureArea.texture = upTexture;
        SetProportion(upPictureArea);

        TutorialPanel.Hide();
        // Each tutorial step waits 0.5 seconds after hiding the panel before highlighting the next
        // target.
        Timer.Schedule(sender: this, time: 0.5f, action: () =>
        {
            TargetPositioning(downContainerButton.transform.position, downContainerButton, OnTutorialDownBtnClick);
        });
    }

    void OnTutorialDownBtnClick()
    {
        downContainerButton.transform.parent.gameObject.SetActive(false);
        downPictureArea.texture = downTexture;
        SetProportion(downPictureArea);

        // Captured now so the delayed step and the answer click use the same world position.
        Vector2 pos = tutorialAnswer.position;

        if (PhotoEditorController.setStepInfo != null)
        {
            PhotoEditorController.setStepInfo(1);
        }

        TutorialPanel.Hide();
        Timer.Schedule(sender: this, time: 0.5f, action: () =>
        {
            TargetPositioning(pos, null, () => { OnAnswerClick(pos); });
        });
    }

    void OnAnswerClick(Vector2 pos)
    {
        TutorialPanel.Hide();
        // Turns the world position into the up builder's local space for AnswerBuildEvent; if the
        // conversion returns false, no answer is placed and the tutorial does not continue.
        pos = Camera.main.WorldToScreenPoint(pos);
        RectTransform view = upAnswerBuild.GetComponent<RectTransform>();
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(view, pos, Camera.main, out pos))
        {
            GameEvents.AnswerBuildEvent.Invoke(pos);
            TutorialPanel.Hide();
            Timer.Schedule(sender: this, time: 0.5f, action: () =>
            {
                TargetPositioning(sendBtn.transform.position, sendBtn, () => { OnTutorialSendBtnClick(pos); });
            });
        }
    }

    void OnTutorialSendBtnClick(Vector2 answerPos)
    {
        TutorialPanel.Hide();
        LevelResConfig levelResConfig = new LevelResConfig();
        // The tutorial level uses one answer position for both pictures.
        levelResConfig.LevelId = "000000";
        levelResConfig.Textures = new Texture[] { upTexture, downTexture };
        levelResConfig.ItemsPos.Add(new LevelItemPos() { Pos = new Vector2[] { answerPos, answerPos } });

        TutorialTryDialog.ShowDialog(levelResConfig);
    }

    #endregion

    private void ButtonBlock(Button btn)
    {
        blockBtn = btn;
        // Disabling the component keeps the button visible but stops its clicks.
        blockBtn.enabled = false;
    }

    private void ResumeButtonBlock()
    {
        blockBtn.enabled = true;
    }
}
