public enum ListType
{
    Feed,
    Photo,
    Post,
    PlayedHistory
}
