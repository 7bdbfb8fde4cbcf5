// Stand-in for Google's OAuth 2.0 sign-in: the sign-in page (/o/oauth2/v2/auth, asks only for an e-mail),
// the token endpoint (/oauth2/v4/token) and the userinfo call (/userinfo/email) the app makes.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace FomoServer
{
    internal class Google
    {
        readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        static string Page(string redirectUri, string state, string responseType, string error)
        {
            string H(string s) => WebUtility.HtmlEncode(s ?? "");
            return "<!DOCTYPE html><html><head><title>Sign in - Google Accounts (stand-in)</title></head><body>"
                + "<h1>Sign in</h1><p>to continue to the app</p>"
                + (error == null ? "" : $"<p class=\"error\">{H(error)}</p>")
                + "<form method=\"post\" action=\"/o/oauth2/v2/auth\">"
                + $"<input type=\"hidden\" name=\"redirect_uri\" value=\"{H(redirectUri)}\"/>"
                + $"<input type=\"hidden\" name=\"state\" value=\"{H(state)}\"/>"
                + $"<input type=\"hidden\" name=\"response_type\" value=\"{H(responseType)}\"/>"
                + "<label>Email <input type=\"email\" name=\"email\"/></label>"
                + "<button type=\"submit\" name=\"action\" value=\"allow\">Next</button>"
                + "<button type=\"submit\" name=\"action\" value=\"cancel\">Cancel</button>"
                + "</form></body></html>";
        }

        static IResult Html(string html, int status = 200) => Results.Content(html, "text/html", null, status);

        string NewToken(Dictionary<string, string> into, string email)
        {
            var t = Guid.NewGuid().ToString("N");
            lock (this) into[t] = email;
            return t;
        }

        async Task<IResult> SignIn(HttpContext c)
        {
            var f = await c.Request.ReadFormAsync();
            string redirect = f["redirect_uri"], state = f["state"], type = f["response_type"], email = f["email"].ToString().Trim();
            if (string.IsNullOrEmpty(redirect)) return Results.BadRequest("redirect_uri missing");
            var sep = redirect.Contains('?') ? "&" : "?";
            var st = "state=" + Uri.EscapeDataString(state ?? "");
            if (f["action"] == "cancel")
                return Results.Redirect(redirect + sep + "error=access_denied&" + st);
            if (email.IndexOf('@') < 1 || email.Contains(' '))
                return Html(Page(redirect, state, type, "Enter a valid email"), 400);
            if (type == "token")   // implicit flow: the token comes in the fragment
                return Results.Redirect(redirect + "#access_token=" + NewToken(tokens, email) + "&token_type=Bearer&expires_in=3600&" + st);
            return Results.Redirect(redirect + sep + "code=" + NewToken(codes, email) + "&" + st);
        }

        /// <summary>
        /// A code from the sign-in page is exchanged without checking client_id, client_secret or
        /// redirect_uri, which Google's token endpoint requires. Only the authorization_code grant
        /// is accepted, so a refresh_token grant gets invalid_grant here.
        /// </summary>
        async Task<IResult> Token(HttpContext c)
        {
            var f = await c.Request.ReadFormAsync();
            string email;
            lock (this)
                if (f["grant_type"] != "authorization_code" || !codes.Remove(f["code"].ToString(), out email))
                    return Server.Json(new { error = "invalid_grant" }, 400);
            // Tokens stay valid for the life of the process: expires_in says 3600 but nothing
            // enforces it, while Google's access tokens stop working after that hour.
            return Server.Json(new { access_token = NewToken(tokens, email), token_type = "Bearer", expires_in = 3600, scope = "email" });
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/o/oauth2/v2/auth", (HttpContext c) => string.IsNullOrEmpty(Server.Q(c, "redirect_uri"))
                ? Results.BadRequest("redirect_uri missing")
                : Html(Page(Server.Q(c, "redirect_uri"), Server.Q(c, "state"), Server.Q(c, "response_type"), null)));
            app.MapPost("/o/oauth2/v2/auth", (Delegate)SignIn);
            app.MapPost("/oauth2/v4/token", (Delegate)Token);
            app.MapGet("/userinfo/email", (HttpContext c) =>
            {
                var h = c.Request.Headers.Authorization.ToString();
                string email = null;
                lock (this)
                    if (!h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || !tokens.TryGetValue(h.Substring(7).Trim(), out email))
                        return Results.Unauthorized();
                return Server.Json(new { data = new { email, isVerified = true } });
            });
        }
    }
}
