// The scene table's part for the online feeds, sign-in and online levels.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    private static void RegisterOnline()
    {
        // BattleMain: the feed under the photo bar; the profile bar, the tabs and the posts and
        // history lists under the user bar, the posts tab shown first.
        SceneManager.RegisterScene("BattleMain", new[] { typeof(BattleMainController) }, roots =>
        {
            var main = (BattleMainController)roots[0];
            var photoListBar = (Canvas)Get(main, "photoListBar");
            var userListBar = (Canvas)Get(main, "userListBar");
            var userInfoBar = (UserInfoBar)Get(main, "userInfoBar");
            userInfoBar.transform.SetParent(userListBar.transform);
            var postsList = PhotoList<UserPostsList>(userListBar.transform, "UserPostsList");
            var historyList = PhotoList<UserPlayHistoryList>(userListBar.transform, "UserPlayHistoryList");
            historyList.gameObject.SetActive(false);
            Replace(main, "photoTopBar", SceneContent.Blank<FeedsTopBar>(photoListBar.transform, "FeedsTopBar"));
            Replace(main, "userTopBar", Get(userInfoBar, "userInfoTopBar"));
            Set(main, "photoLevelList", PhotoList<PhotoLevelList>(photoListBar.transform, "PhotoLevelList"));
            Set(main, "postsList", postsList);
            Set(main, "historyList", historyList);
            Set(userInfoBar, "postsList", postsList);
            Set(userInfoBar, "playedList", historyList);
            // Review, shown to staff only, opens the review list.
            ((Button)Get(main, "reviewBtn")).gameObject.SetActive(false);
            ((Button)Get(main, "reviewBtn")).onClick.AddListener(main.OnReviewClick);
        });

        SceneManager.RegisterScene("OnlineReview", new[] { typeof(OnlineReviewController) }, roots =>
        {
            var review = (OnlineReviewController)roots[0];
            var photoListBar = (Canvas)Get(review, "photoListBar");
            Set(review, "photoLevelList", PhotoList<LevelReviewList>(photoListBar.transform, "LevelReviewList"));
        });
    }

    // A virtualised list: a viewport over a content grid of two columns, with the cell container
    // and cell prefabs.
    private static T PhotoList<T>(Transform parent, string name) where T : BasePhotoList
    {
        T list = SceneContent.Blank<T>(parent, name);
        foreach (Component blank in new Component[] { list.scrollContent, list.gridLayoutGroup, list.containerPrefab, list.cellPrefab })
        {
            Object.DestroyImmediate(blank.gameObject);
        }
        var viewport = (RectTransform)list.scrollRect.transform;
        viewport.sizeDelta = new Vector2(1080, 1600);
        GridLayoutGroup grid = SceneContent.Blank<GridLayoutGroup>(viewport, "Content");
        grid.cellSize = new Vector2(520, 640);
        grid.spacing = new Vector2(20, 20);
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = 2;
        list.scrollRect.viewport = viewport;
        list.scrollRect.content = (RectTransform)grid.transform;
        list.scrollContent = grid.transform;
        list.gridLayoutGroup = grid;
        list.containerPrefab = Resources.Load<PhotoFeedCellContainer>("Prefabs/PhotoFeedCellContainer");
        list.cellPrefab = Resources.Load<PhotoFeedCell>("Prefabs/PhotoFeedCell");
        return list;
    }

    // Puts a component in a field in place of the blank one, which goes.
    private static void Replace(object target, string field, object value)
    {
        Object.DestroyImmediate(((Component)Get(target, field)).gameObject);
        Set(target, field, value);
    }

    private static object Get(object target, string field)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return f.GetValue(target);
            }
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }
}
