/*
 * Names each follw.it call; FollwItApi.GetActionRestURI maps every member to its own action path
 * under the API base.
 */
namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public enum RestAction
    {
        GetMovieCollection,
        GetTVShowCollection,
        GetMovieSummary,
        GetTVShowSummary,
        GetUserProfile,
        PostAuthenticate,
        PostMovieBulkAction,
        PostMovieCollection,
        PostMovieUncollection,
        PostMovieWatched,
        PostMovieUnwatched,
        PostMovieUserstats,
        PostMovieRate
    }
}
