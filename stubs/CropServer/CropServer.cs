// Stand-in for the crop web service that InteriorElevation's AiprenticeApi calls; the real one
// can't be had here. Each answer is computed from what it is sent; documents are kept in memory.
// Start it with: dotnet run --project stubs/CropServer -- --urls http://127.0.0.1:5080
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

public static class CropServer
{
    public static void Main(string[] args) => Create(args).Run();

    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var documents = new ConcurrentDictionary<string, JToken>();
        app.MapGet("/login-url", (HttpRequest request) => $"{request.Scheme}://{request.Host}/login");
        // The crop is the room's loop cut at the view plane where the record has one, else its
        // current crop.
        app.MapPost("/crop/{uid}", async (HttpRequest request) => Answer(await Read(request), record =>
            Json(record.SelectToken("metadata.Room.GeometryElement.CurveLoops[0]") ?? record.SelectToken("metadata.CropShape[0]"))));
        app.MapPut("/documents/{uid}", async (string uid, HttpRequest request) => Answer(await Read(request), body => Json(documents[uid] = body)));
        app.MapPatch("/documents/{uid}", async (string uid, HttpRequest request) => Answer(await Read(request), body =>
        {
            if (!documents.TryGetValue(uid, out var kept))
            {
                return Results.NotFound();
            }
            ((JContainer)kept).Merge(body);
            return Json(kept);
        }));
        return app;
    }

    private static async Task<JToken> Read(HttpRequest request)
    {
        try
        {
            return JToken.Parse(await new StreamReader(request.Body).ReadToEndAsync());
        }
        catch (JsonReaderException)
        {
            return null;
        }
    }

    private static IResult Answer(JToken body, Func<JToken, IResult> answer) => body == null ? Results.BadRequest() : answer(body);

    private static IResult Json(JToken token) => token == null ? Results.BadRequest() : Results.Content(token.ToString(Formatting.None), "application/json");
}
