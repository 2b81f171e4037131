/*
 * Carries either the newly selected movie's ID or the error that prevented selecting one.
 */
using System;

namespace DalvoNo.Mobile.WP7.FollwIt.Messages
{
    public class SelectedMovieChangedMessage : BaseMessage
    {
        public int MovieID { get; set; }

        public SelectedMovieChangedMessage(int movieID)
        {
            MovieID = movieID;
        }

        /// <summary>
        /// MovieID then stays 0.
        /// </summary>
        public SelectedMovieChangedMessage(Exception exception)
        {
            Exception = exception;
        }
    }
}
