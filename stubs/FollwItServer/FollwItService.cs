// Stand-in for the follw.it web service (gone, and not reachable from here): serves the calls that the app's
// FollwItApi makes, computed from a JSON data file that it loads at start and keeps in memory (the POSTs change
// that copy while it runs). It binds to the loopback URL that it is given.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace FollwItServer
{
    public static class FollwItService
    {
        // Usage: FollwItServer [url (default http://127.0.0.1:5080)] [data file (default follwit-data.json beside it)]
        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "follwit-data.json");
            Create(url, dataFile).Run();
        }

        public static WebApplication Create(string url, string dataFile)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            app.Urls.Add(url);

            JsonObject data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            const string api = "/api/3/{apiKey}/";

            app.MapGet(api + "user.movie_collection/{user}", (string user) => Answer(data, () =>
                new JsonArray(User(data, user)["movies"].AsArray().Select(id => (JsonNode)Movie(data, (int)id)).ToArray())));
            app.MapGet(api + "user.tv_collection/{user}", (string user) => Answer(data, () =>
                new JsonArray(User(data, user)["shows"].AsArray().Select(id => (JsonNode)Show(data, (int)id, false)).ToArray())));
            app.MapGet(api + "user.public_profile/{user}", (string user) => Answer(data, () => Profile(data, user)));
            app.MapGet(api + "movie.summary/movie_id/{id}/{language}", (int id) => Answer(data, () => MovieSummary(data, id)));
            app.MapGet(api + "show.summary/show_id/{id}", (int id) => Answer(data, () => Show(data, id, true)));

            app.MapPost(api + "user.authenticate", (JsonObject body) => Answer(data, () =>
            {
                Authenticate(data, body);
                return new JsonObject { ["response"] = "success", ["username"] = (string)body["username"] };
            }));
            MapMovieAction(app, data, "movie.collection", (user, id) => AddLast(user["movies"].AsArray(), id));
            MapMovieAction(app, data, "movie.uncollection", (user, id) => Remove(user["movies"].AsArray(), id));
            MapMovieAction(app, data, "movie.watched", (user, id) => AddLast(user["watched"].AsArray(), id));
            MapMovieAction(app, data, "movie.unwatched", (user, id) => Remove(user["watched"].AsArray(), id));
            app.MapPost(api + "movie.userstats", (JsonObject body) => Answer(data, () =>
            {
                JsonObject user = Authenticate(data, body);
                int id = MovieId(data, body);
                return new JsonObject
                {
                    ["in_collection"] = Contains(user["movies"].AsArray(), id),
                    ["watched"] = Contains(user["watched"].AsArray(), id)
                };
            }));

            return app;
        }

        private static void MapMovieAction(WebApplication app, JsonObject data, string action, Action<JsonObject, int> change)
        {
            app.MapPost("/api/3/{apiKey}/" + action, (JsonObject body) => Answer(data, () =>
            {
                JsonObject user = Authenticate(data, body);
                change(user, MovieId(data, body));
                return new JsonObject { ["response"] = "success" };
            }));
        }

        // Every call reads or changes the one copy of the data; an unknown user or id, or a wrong password, answers
        // follw.it's error object.
        private static IResult Answer(JsonObject data, Func<JsonNode> answer)
        {
            JsonNode result;
            lock (data)
            {
                try
                {
                    result = answer();
                }
                catch (FollwItError error)
                {
                    result = new JsonObject { ["response"] = "error", ["message"] = error.Message };
                }
            }

            return Results.Content(result.ToJsonString(), "application/json");
        }

        private static JsonObject User(JsonObject data, string userName)
        {
            JsonNode user = data["users"][userName ?? string.Empty];
            if (user == null)
            {
                throw new FollwItError(string.Format("User {0} not found", userName));
            }

            return user.AsObject();
        }

        private static JsonObject Authenticate(JsonObject data, JsonObject body)
        {
            JsonNode user = data["users"][(string)body["username"] ?? string.Empty];
            if (user == null || (string)user["password"] != (string)body["password"])
            {
                throw new FollwItError("Invalid username or password");
            }

            return user.AsObject();
        }

        private static int MovieId(JsonObject data, JsonObject body)
        {
            int id = (int)body["movie_id"];
            Catalog(data, "movies", id);
            return id;
        }

        private static JsonObject Catalog(JsonObject data, string catalog, int id)
        {
            JsonNode item = data[catalog][id.ToString()];
            if (item == null)
            {
                throw new FollwItError(string.Format("Id {0} not found", id));
            }

            return item.AsObject();
        }

        private static JsonObject Movie(JsonObject data, int id)
        {
            JsonObject movie = Catalog(data, "movies", id);
            return new JsonObject
            {
                ["follwit_movie_id"] = id,
                ["title"] = (string)movie["title"],
                ["year"] = (int)movie["year"],
                ["url"] = "movies/" + id,
                ["cover"] = "covers/movie-" + id + ".jpg"
            };
        }

        private static JsonObject MovieSummary(JsonObject data, int id)
        {
            JsonObject movie = Catalog(data, "movies", id);
            return new JsonObject
            {
                ["movie_id"] = id.ToString(),
                ["original_title"] = (string)movie["title"],
                ["translated_title"] = (string)movie["title"],
                ["tagline"] = (string)movie["tagline"],
                ["year"] = (int)movie["year"],
                ["url"] = "movies/" + id,
                ["cover_image"] = "covers/movie-" + id + ".jpg",
                ["runtime"] = (int)movie["runtime"],
                ["summary"] = (string)movie["summary"],
                ["genres"] = (string)movie["genres"]
            };
        }

        private static JsonObject Show(JsonObject data, int id, bool withOverview)
        {
            JsonObject show = Catalog(data, "shows", id);
            JsonObject result = new JsonObject
            {
                ["follwit_series_id"] = id,
                ["thetvdb_series_id"] = (int)show["tvdb"],
                ["series_name"] = (string)show["name"],
                ["series_url"] = "shows/" + id,
                ["series_poster"] = "posters/show-" + id + ".jpg"
            };
            if (withOverview)
            {
                result["overview"] = (string)show["overview"];
            }

            return result;
        }

        private static JsonObject Profile(JsonObject data, string userName)
        {
            JsonObject user = User(data, userName);
            JsonArray watched = user["watched"].AsArray();
            JsonNode episode = user["watched_episode"];
            return new JsonObject
            {
                ["username"] = userName,
                ["avatar"] = "avatars/" + userName + ".png",
                ["friends"] = new JsonArray(user["friends"].AsArray()
                    .Select(friend => (JsonNode)new JsonObject { ["username"] = (string)friend, ["avatar"] = "avatars/" + friend + ".png" }).ToArray()),
                // The movie watched last, or an empty array where there is none, as follw.it answers.
                ["watched_movie"] = watched.Count > 0 ? Movie(data, (int)watched[watched.Count - 1]) : new JsonArray(),
                ["watched_episode"] = episode != null ? Show(data, (int)episode, false) : new JsonArray()
            };
        }

        private static bool Contains(JsonArray ids, int id)
        {
            return ids.Any(item => (int)item == id);
        }

        private static void Remove(JsonArray ids, int id)
        {
            foreach (JsonNode item in ids.Where(item => (int)item == id).ToArray())
            {
                ids.Remove(item);
            }
        }

        private static void AddLast(JsonArray ids, int id)
        {
            Remove(ids, id);
            ids.Add(id);
        }

        private class FollwItError : Exception
        {
            public FollwItError(string message)
                : base(message)
            {
            }
        }
    }
}
