// The backend stand-in: the app's server on this machine. The content (destinations, their posts,
// the about, privacy-policy and terms-of-use pages) comes from data.json beside it; accounts,
// favourites, completed runs and feedback live in memory and come from the requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class Backend
{
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();

        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
        var destinations = data["destinations"].AsArray();
        var posts = destinations.SelectMany(d => d["posts"].AsArray().Select(p => (destination: d, post: p))).ToList();
        var accounts = new Dictionary<string, (string password, string username)>(StringComparer.OrdinalIgnoreCase);
        var favourites = new List<(string email, long id)>();
        var runs = new List<(string email, long id, DateTime at)>();
        var state = new object();

        // A destination without its posts; a post with the title and place of its destination.
        JsonObject Destination(JsonNode d)
        {
            var o = d.DeepClone().AsObject();
            o.Remove("posts");
            return o;
        }
        JsonObject Post((JsonNode destination, JsonNode post) p)
        {
            var o = p.post.DeepClone().AsObject();
            o["cat_title"] = (string)p.destination["title"];
            o["destination_title"] = (string)p.destination["title"];
            o["location"] = (string)p.destination["location"];
            return o;
        }
        IResult List(IEnumerable<JsonNode> results) => Results.Json(new JsonObject { ["status"] = 1, ["results"] = new JsonArray(results.ToArray()) });
        IResult Status(bool ok) => Results.Json(new { status = ok ? 1 : 0 }, statusCode: ok ? 200 : 404);
        JsonNode FindDestination(long id) => destinations.FirstOrDefault(d => (long)d["id"] == id);
        (JsonNode destination, JsonNode post) FindPost(long id) => posts.FirstOrDefault(p => (long)p.post["id"] == id);

        app.MapPost("/api/v1/profiles_create", (JsonObject body) =>
        {
            var profile = body["profile"];
            var email = ((string)profile["email"]).Trim();
            lock (state)
            {
                if (accounts.ContainsKey(email))
                    return Results.Json(new { success = false, message = "Email has already been taken" }, statusCode: 406);
                accounts[email] = ((string)profile["password"], (string)profile["first_name"]);
            }
            return Results.Json(new { success = true, auth_token = Guid.NewGuid().ToString("N"), username = (string)profile["first_name"] }, statusCode: 201);
        });

        app.MapPost("/api/v1/sign_in", (JsonObject body) =>
        {
            var email = (string)body["user"]["email"];
            lock (state)
                if (accounts.TryGetValue(email, out var account) && account.password == (string)body["user"]["password"])
                    return Results.Json(new { success = true, auth_token = Guid.NewGuid().ToString("N"), email, account.username });
            return Results.Json(new { success = false, message = "Invalid email or password." }, statusCode: 401);
        });

        app.MapPost("/users/password", (JsonObject body) =>
        {
            lock (state)
                return accounts.ContainsKey((string)body["user"]["email"])
                    ? Results.Json(new { message = "Reset instructions sent." })
                    : Results.Json(new { errors = new { email = new[] { "not found" } } }, statusCode: 404);
        });

        var city = app.MapGroup("/admin/api/city");

        city.MapGet("/get_category_details", () => List(destinations.Select(Destination)));

        city.MapGet("/get_category_posts", (long id) =>
        {
            var destination = FindDestination(id);
            return destination == null ? Status(false) : List(posts.Where(p => p.destination == destination).Select(Post));
        });

        city.MapGet("/get_favorites", (string user_email) =>
        {
            lock (state)
                return List(favourites.Where(f => f.email == user_email).Select(f =>
                {
                    var destination = FindDestination(f.id);
                    if (destination == null)
                    {
                        var post = Post(FindPost(f.id));
                        post["fav_type"] = "Post";
                        return post;
                    }
                    var o = Destination(destination);
                    o["name"] = (string)destination["title"];
                    o["fav_type"] = "Destination";
                    return o;
                }));
        });

        city.MapGet("/add_favorites", (string user_email, long post_id) =>
        {
            if (FindDestination(post_id) == null && FindPost(post_id).post == null)
                return Status(false);
            lock (state)
                if (!favourites.Contains((user_email, post_id)))
                    favourites.Add((user_email, post_id));
            return Status(true);
        });

        city.MapGet("/delete_favorites", (string user_email, long post_id) =>
        {
            lock (state)
                favourites.Remove((user_email, post_id));
            return Status(true);
        });

        city.MapGet("/get_favorites_exsist", (string user_email, long post_id) =>
        {
            lock (state)
                return Results.Json(new { status = favourites.Contains((user_email, post_id)) ? 1 : 0 });
        });

        city.MapGet("/get_notifications", () => List(posts.OrderByDescending(p => (string)p.post["date"]).Select(p => new JsonObject
        {
            ["post_id"] = (long)p.post["id"],
            ["post_title"] = (string)p.post["title"],
            ["post_type"] = (string)p.post["type"],
            ["thumbnail"] = (string)p.post["thumbnail"],
            ["description"] = (string)p.post["description"],
            ["description_view"] = (string)p.post["description_view"],
            ["description_of_game"] = (string)p.post["description_of_game"],
            ["post_date"] = (string)p.post["date"],
        })));

        city.MapGet("/get_completed_runs", (string user_email) =>
        {
            lock (state)
                return List(runs.Where(r => r.email == user_email).OrderByDescending(r => r.at).Select(r =>
                {
                    var run = Post(FindPost(r.id));
                    run["date_time"] = r.at.ToString("yyyy-MM-dd HH:mm");
                    return run;
                }));
        });

        city.MapGet("/add_completed_runs", (string user_email, long post_id) =>
        {
            if (FindPost(post_id).post == null)
                return Status(false);
            lock (state)
                runs.Add((user_email, post_id, DateTime.Now));
            return Status(true);
        });

        city.MapGet("/get_page", (string slug) =>
        {
            var content = (string)data["pages"][slug ?? ""];
            return content == null ? Status(false) : List(new[] { new JsonObject { ["id"] = 1, ["type"] = "page", ["slug"] = slug, ["status"] = "publish", ["content"] = content } });
        });

        city.MapGet("/get_search_results", (string search) => List(posts.Where(p =>
            new[] { "title", "description", "description_view", "description_of_game" }
                .Any(field => ((string)p.post[field] ?? "").Contains(search ?? "", StringComparison.OrdinalIgnoreCase)))
            .Select(Post)));

        city.MapGet("/feedback", (string user_name, string user_email, string feedback) =>
        {
            Console.WriteLine($"FEEDBACK from {user_name} <{user_email}>: {feedback}");
            return Status(true);
        });

        return app;
    }
}
