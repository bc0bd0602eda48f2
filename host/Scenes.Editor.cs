// The scene table's part for the level editor and uploads, and for playing an online level.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    private static void RegisterEditor()
    {
        SceneManager.RegisterScene("PhotoEditor", new[] { typeof(PhotoEditorController) }, roots =>
        {
            var controller = (PhotoEditorController)roots[0];
            var area = Get<PhotoEditorGameArea>(controller, "photoEditorGameArea");
            // Each picture holds its marker layer, and each pick button sits in a holder that hides
            // once its picture is chosen.
            foreach (string side in new[] { "up", "down" })
            {
                RawImage picture = Get<RawImage>(area, side + "PictureArea");
                picture.rectTransform.sizeDelta = new Vector2(1000f, 700f);
                AnswerBuild build = Get<AnswerBuild>(area, side + "AnswerBuild");
                build.transform.SetParent(picture.transform, false);
                build.GetComponent<RectTransform>().sizeDelta = picture.rectTransform.sizeDelta;
                Get<Button>(area, side + "ContainerButton").transform.SetParent(SceneContent.Blank<RectTransform>(area.transform, side + "Container"), false);
            }
            // The marker layer the controller counts is the upper picture's.
            Repoint(controller, "answerBuild", Get<AnswerBuild>(area, "upAnswerBuild"));
        });

        SceneManager.RegisterScene("PhotoBattle", new[] { typeof(PhotoBattleController) }, roots =>
        {
            var controller = (PhotoBattleController)roots[0];
            var area = Get<PhotoGameArea>(controller, "gameArea");
            // A new pair of pictures for the next level of a chain comes from a prefab, not from
            // the scene.
            Repoint(area, "picAreaPrefab", Resources.Load<PhotoPictureArea>("Prefabs/PhotoPictureArea"));
            // The timer bar shows a normal and a warning sprite.
            Set(Get<BottomBar>(controller, "bottomBar"), "progressImgs", new[] { BlankSprite(), BlankSprite() });
            // The 3, 2, 1, GO countdown that starts the level.
            var countdown = SceneContent.Blank<LevelStartEffect>(controller.transform, "LevelStartEffect");
            Set(countdown, "Texts", new[] { BlankSprite(), BlankSprite(), BlankSprite(), BlankSprite() });
        });
    }

    private static Sprite BlankSprite()
    {
        return Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
    }

    private static T Get<T>(object target, string field) where T : class
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>Points a field at another object and drops the blank one it held.</summary>
    private static void Repoint(object target, string field, Object value)
    {
        Object blank = Get<Object>(target, field);
        Set(target, field, value);
        Object.DestroyImmediate(blank is Component c ? c.gameObject : blank);
    }
}
