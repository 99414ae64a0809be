// Stand-in for the publisher's API: social sign-in (see Program.cs for the layout).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalreRel.Server
{
    public partial class State
    {
        /// <summary>E-mails that SocialLogin has just vouched for: the next password grant with socialaccount=true signs them in once.</summary>
        [JsonIgnore] public HashSet<string> SocialSignIns { get; } = new(StringComparer.OrdinalIgnoreCase);
    }

    public static partial class Api
    {
        // No token: SocialUser {Id, Name, FirstName, LastName, Email, ProfilePicture, ProviderSytemName,
        // AccessToken, ProjectRole} from Google, Facebook or Apple. A new e-mail becomes a user with the
        // chosen role and no password; a known one is found. ExtraData is the LoginModel {Email} that the
        // app signs in with (the password grant with socialaccount=true).
        static void MapSocialLogin(WebApplication app) =>
            app.MapPost("/api/Account/SocialLogin", async (HttpContext c, State s) =>
            {
                var m = await Req.Body<SocialUser>(c);
                if (m == null || string.IsNullOrWhiteSpace(m.Id) || string.IsNullOrWhiteSpace(m.AccessToken) || m.ProviderSytemName?.StartsWith("ExternalAuth.") != true)
                    return Error("Sosyal hesap bilgileri okunamadı.");
                if (string.IsNullOrWhiteSpace(m.Email) || !m.Email.Contains('@')) return Error("Sosyal hesabın e-posta adresi alınamadı.");
                var u = s.UserByEmail(m.Email);
                if (u == null)
                {
                    string first = m.FirstName?.Trim(), last = m.LastName?.Trim();
                    if (string.IsNullOrEmpty(first) && !string.IsNullOrWhiteSpace(m.Name))
                        (first, last) = (m.Name.Trim().Split(' ')[0], string.Join(" ", m.Name.Trim().Split(' ').Skip(1)));
                    s.Users.Add(u = new User
                    {
                        Id = State.NextId(s.Users, x => x.Id), Email = m.Email.Trim(), FirstName = first ?? "", LastName = last ?? "",
                        MailActive = true, Roles = new List<int> { m.ProjectRole == 0 ? 20 : m.ProjectRole },
                    });
                }
                else if (!u.IsActive) return Error("Hesabınız aktif değil.");
                s.SocialSignIns.Add(u.Email);
                return Ok("", new { u.Email });
            });

        public class SocialUser
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Email { get; set; }
            public string ProviderSytemName { get; set; }
            public string AccessToken { get; set; }
            public int ProjectRole { get; set; }
        }
    }
}
