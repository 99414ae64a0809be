// Stand-in for the publisher's API: the account calls beyond MapAccount (see Program.cs).
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalreRel.Server
{
    public static partial class Api
    {
        // A student registers into a class of a school (before login, empty bearer);
        // the account signs in with the e-mail StudentLogin hands out for the number and school.
        static void MapStudentRegister(WebApplication app) =>
            app.MapPost("/api/MySchool/SchoolManage/RegisterStudent", async (HttpContext c, State s) =>
            {
                string first = (await Req.Arg(c, "FirstName"))?.Trim(), last = (await Req.Arg(c, "LastName"))?.Trim();
                string number = (await Req.Arg(c, "StudentNumber"))?.Trim(), password = await Req.Arg(c, "Password");
                int schoolId = await Req.Int(c, "SchoolId") ?? 0, classId = await Req.Int(c, "ClassId") ?? 0;
                if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(last) || string.IsNullOrEmpty(number)) return Error("Ad, soyad ve öğrenci numarası girilmelidir.");
                if (CheckPassword(password, await Req.Arg(c, "ConfirmPassword")) is { } pe) return Error(pe);
                if (s.Schools.All(x => x.Id != schoolId)) return Error("Okul bulunamadı");
                if (s.UserGroups.All(g => g.Id != classId || g.Type != 20)) return Error("Sınıf bulunamadı");
                if (s.Users.Any(x => !x.IsDeleted && x.SchoolId == schoolId && x.StudentNumber == number)) return Error("Bu öğrenci numarası ile kayıtlı bir öğrenci zaten var");
                string email = (await Req.Arg(c, "Email"))?.Trim();
                s.Users.Add(new User
                {
                    Id = State.NextId(s.Users, x => x.Id), Email = string.IsNullOrEmpty(email) ? $"{number}.{schoolId}@ogrenci.calrerel.test" : email,
                    Password = password, FirstName = first, LastName = last, StudentNumber = number, SchoolId = schoolId,
                    Roles = new List<int> { 20 }, GroupIds = new List<int> { classId },
                });
                return Ok("Kaydınız oluşturuldu, öğrenci numaranız ve parolanız ile giriş yapabilirsiniz.");
            });
    }
}
