/*
 * Holds a feed list's models, entry position and page-loading progress.
 */
using System.Collections.Generic;
using LitJson;

public class ListModel
{
    public List<PhotoFeedModel> feedModels;
    public int enterIndex;
    public int loadedPage;
    public int totalPages;
}
