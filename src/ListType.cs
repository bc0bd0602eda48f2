/*
 * The online lists whose state OnlineGameManager keeps. The main feed (level/lists type 1) is the
 * one list PhotoLevelList keeps as Photo and LoadingPhotoGame reads as Feed; it is the list
 * BattleMain shows first.
 */
public enum ListType
{
    Photo,
    Feed = Photo,
    Post,
    PlayedHistory
}
