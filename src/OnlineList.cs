/*
 * Keeps paging state for several photo lists keyed by ListType, and remembers which list was set
 * last. SetListData records a list and makes its type the current one. AddFeedModels appends
 * further pages without changing the current type.
 */
using System.Collections.Generic;

public class OnlineList
{
   
    private Dictionary<ListType, ListModel> listDic;
    
    private ListType currentListType;
    public OnlineList()
    {
        listDic = new Dictionary<ListType, ListModel>();
    }

    public ListType GetCurrentListType()
    {
        return currentListType;
    }

    public ListModel GetListData(ListType? type = null)
    {
        // With no type given, the current list is read; a type that was never stored gives null.
        var key = type == null ? currentListType : (ListType) type;
        ListModel value;
        listDic.TryGetValue(key, out value);
        return value;
    }

    public void SetListData(ListType type, BasePhotoList list)
    {
        currentListType = type;
        if (!listDic.ContainsKey(type))
        {
            listDic.Add(type, new ListModel());
        }
        listDic[type].enterIndex = list.enterIndex;
        listDic[type].loadedPage = list.loadedPage;
        listDic[type].totalPages = list.totalPages;
        listDic[type].feedModels = list.feedModels;
    }

    public void AddFeedModels(ListType type, List<PhotoFeedModel> list)
    {
        if (!listDic.ContainsKey(type))
        {
            listDic.Add(type, new ListModel());
        }
        if (listDic[type].feedModels == null)
        {
            // The first batch becomes the stored list object itself, so later AddRange calls also
            // grow the list the caller passed in.
            listDic[type].feedModels = list;
        }
        else
        {
            listDic[type].feedModels.AddRange(list);
        }
    }
}
