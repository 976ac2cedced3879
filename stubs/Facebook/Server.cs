// Stand-in for Facebook: the sign-in dialog (plain: it signs in at once and hands a new access token to
// the redirect address) and the Graph API's photo upload, which keeps the photo and its caption.
// Usage: dotnet run --project stubs/Facebook -- http://127.0.0.1:5005/
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Facebook
{
    public class Server
    {
        public static readonly List<string> Tokens = new List<string>();
        public static readonly List<KeyValuePair<string, byte[]>> Photos = new List<KeyValuePair<string, byte[]>>();

        public static void Main(string[] args)
        {
            Start(args[0]).WaitForShutdown();
        }

        // Listens on the address given (loopback); http://127.0.0.1:0 takes a free port, found in Urls.
        public static WebApplication Start(string url)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            app.Urls.Add(url);
            app.MapGet("/oauth/authorize", delegate(string redirect_uri)
            {
                string token = Guid.NewGuid().ToString("N");
                Tokens.Add(token);
                return Results.Redirect(redirect_uri + "#access_token=" + token + "&expires_in=0");
            });
            app.MapGet("/connect/login_success.html", delegate() { return Results.Content("", "text/html"); });
            app.MapPost("/me/photos", (Func<HttpRequest, Task<IResult>>)Upload);
            app.Start();
            return app;
        }

        private static async Task<IResult> Upload(HttpRequest request)
        {
            if (!Tokens.Contains(request.Query["access_token"]))
                return Results.Json(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, statusCode: 400);
            IFormCollection form = await request.ReadFormAsync();
            MemoryStream photo = new MemoryStream();
            await form.Files[0].CopyToAsync(photo);
            string id = (Photos.Count + 1).ToString();
            Photos.Add(new KeyValuePair<string, byte[]>(form["message"], photo.ToArray()));
            Console.WriteLine("[facebook] photo " + id + " \"" + form["message"] + "\" " + photo.Length + " bytes");
            return Results.Json(new { id = id });
        }
    }
}
