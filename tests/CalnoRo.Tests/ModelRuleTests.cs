/*
 * Checks the display values the models derive. A search result takes its distance, time, dot and
 * combined label from fields that depend on its type, and destination posts share those labels. A
 * favourite picks one of two images as its thumbnail, and a notification chooses one of three
 * descriptions.
 */
using System;
using CalnoRo.Models;
using Xunit;

namespace CalnoRo.Tests
{
    /// <summary>The rules of the models that the list rows and favourites rest on.</summary>
    public class ModelRuleTests
    {
        /// <summary>
        /// Fills every type-specific field with a different value, so each case shows which field a
        /// label is taken from.
        /// </summary>
        static SearchModel Post(string type) => new SearchModel
        {
            type = type,
            route = "Loop",
            distance = "5 km",
            video_play_back_time = "30 min",
            features_key_points = "Founders",
            estimated_reading_time = "10 min",
            type_of_game = "Hunt",
            estimated_time = "45 min",
            view_type = "360 photo",
        };

        /// <summary>
        /// Worked case: type "run" takes Distance from route "Loop" and Time from the playback time
        /// "30 min". Its distance_time is "5 km-30 min", the distance joined to that time by a
        /// hyphen. "view" has no time and no dot. "Run" gives only empty labels, so the type match
        /// is case-sensitive.
        /// </summary>
        [Theory]
        [InlineData("run", "Loop", "30 min", true, "5 km-30 min")]
        [InlineData("read", "Founders", "10 min", true, "10 min")]
        [InlineData("play", "Hunt", "45 min", true, "45 min")]
        [InlineData("view", "360 photo", "", false, "360 photo")]
        [InlineData("Run", "", "", false, "")]
        public void ListLabelsFollowThePostType(string type, string distance, string time, bool dot, string distanceTime)
        {
            var post = Post(type);

            Assert.Equal(distance, post.Distance);
            Assert.Equal(time, post.Time);
            Assert.Equal(dot, post.IsDotVisible);
            Assert.Equal(distanceTime, post.distance_time);
        }

        [Fact]
        public void PostsOfADestinationShareTheSearchLabels()
        {
            var post = new SingleDestinationModel { type = "read", features_key_points = "Founders", estimated_reading_time = "10 min" };

            Assert.Equal("Founders", post.Distance);
            Assert.True(post.IsDotVisible);
        }

        [Fact]
        public void FavouriteThumbnailComesFromImageOnlyForDestinations()
        {
            Assert.Equal("d.jpg", new Favourite { fav_type = "Destination", image = "d.jpg", thumbnail = "t.jpg" }.favThumb);
            Assert.Equal("t.jpg", new Favourite { fav_type = "Post", image = "d.jpg", thumbnail = "t.jpg" }.favThumb);
            // A favourite with nothing set throws on reading favThumb, so fav_type must be set
            // first.
            Assert.Throws<NullReferenceException>(() => new Favourite().favThumb);
        }

        [Fact]
        public void NotificationTextPrefersGameThenViewThenPlainDescription()
        {
            Assert.Equal("game", new Notification { description_of_game = "game", description_view = "view", description = "plain" }.description_);
            // An empty game description counts as missing and falls through to the view text.
            Assert.Equal("view", new Notification { description_of_game = "", description_view = "view", description = "plain" }.description_);
            Assert.Equal("plain", new Notification { description = "plain" }.description_);
        }
    }
}
