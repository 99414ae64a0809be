using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace CalreRel.Tests.Jobs
{
    /// <summary>Sign in, student sign in, registration, password reset, class choice, profile, menu, sign out.</summary>
    public class AccountTests
    {
        static async Task<AppOnPhone> Start()
        {
            var app = await AppOnPhone.Start();
            app.State.AppSettings["ShowSmartBooks"] = false;   // the home page's favourite smart books are another area's call
            return app;
        }

        [Fact]
        public async Task SignInNeedsBothFieldsShowsTheServersErrorAndOpensTheMenuOfTheSettings()
        {
            await using var app = await Start();
            app.State.AppSettings["ShowContact"] = false;
            await app.Do("tap 1");
            Assert.Contains("Lütfen e-posta adresinizi ve şifrenizi girin.", await app.Do("tap \"Giriş Yap\""));
            await app.Do("type \"E-posta\" ali.demir@calrerel.test");
            await app.Do("type \"Şifre\" yanlis");
            Assert.Contains("E-posta adresi veya parola hatalı.", await app.Do("tap \"Giriş Yap\""));
            await app.Do("type \"Şifre\" ogrenci1");
            Assert.Contains("== Ana Sayfa ==", await app.Do("tap \"Giriş Yap\""));

            var menu = await app.Do("menu");
            Assert.Contains("button: Kitaplar", menu);
            Assert.Contains("Ali Demir", menu);
            Assert.DoesNotContain("İletişim", menu);
        }

        [Fact]
        public async Task OfflineSignInChecksThePasswordKeptFromTheLastOnlineSignIn()
        {
            await using var app = await Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            await app.Do("menu");
            await app.Do("tap \"Çıkış Yap\"");
            Assert.Contains("PublicHomePage", await app.Do("1"));
            await app.Do("offline");
            await app.Do("tap 1");
            await app.Do("type \"Şifre\" yanlis1");
            await app.Do("tap \"Giriş Yap\"");
            Assert.Contains("Parola hatalı.", await app.Do("2"));   // "Çevrimdışı Devam Et"
            await app.Do("type \"Şifre\" ogrenci1");
            await app.Do("tap \"Giriş Yap\"");
            Assert.Contains("== Ana Sayfa ==", await app.Do("2"));
            Assert.DoesNotContain("Online Sınavlar", await app.Do("menu"));
        }

        [Fact]
        public async Task GoogleSignInOnAPhoneWithoutAnAccountEndsInTheAppsMessage()
        {
            await using var app = await Start();
            await app.Do("tap 1");
            Assert.Contains("Kullanıcı Tipini Seçiniz", await app.Do("tap \"Google ile Bağlan\""));
            Assert.Contains("Sosyal hesapla giriş yapılamadı.", await app.Do("2"));
        }

        [Fact]
        public async Task StudentSignsInWithSchoolAndNumber()
        {
            await using var app = await Start();
            await app.Do("tap \"Öğrenci Girişi\"");
            await app.Do("tap \"Öğrenci Numarası ile\"");
            await app.Do("type \"Öğrenci Numarası\" 101");
            await app.Do("type \"Şifre\" ogrenci1");
            Assert.Contains("Okul seçilmeli.", await app.Do("tap \"Giriş Yap\""));
            await app.Do("tap \"Okul Seç\"");
            await app.Do("pick \"İli\" Ankara");
            await app.Do("pick \"İlçeyi\" Çankaya");
            Assert.Contains("label: Atatürk Ortaokulu", await app.Do("tap \"Atatürk Ortaokulu\""));
            Assert.Contains("== Ana Sayfa ==", await app.Do("tap \"Giriş Yap\""));
        }

        [Fact]
        public async Task TeacherRegistersWithANewSchoolAndChoosesClassesAndBranches()
        {
            await using var app = await Start();
            await app.Do("tap 1");
            await app.Do("tap \"Kayıt Ol\"");
            await app.Do("1");   // Öğretmenim
            await app.Do("type \"Adınız\" Elif");
            await app.Do("type \"Soyadınız\" Şahin");
            await app.Do("type \"E-Posta Adresiniz\" elif.sahin@calrerel.test");
            await app.Do("type \"Şifre\" gizli12");
            await app.Do("type \"Şifre (tekrar)\" gizli12");
            Assert.Contains("Telefon numarası boş bırakılamaz, Okul seçilmedi", await app.Do("tap \"Kayıt Ol\""));
            await app.Do("type \"Telefon Numaranız\" 05551112233");
            await app.Do("tap 20");   // the school line
            await app.Do("pick \"İli\" Ankara");
            await app.Do("pick \"İlçeyi\" Çankaya");
            await app.Do("tap \"Okulum Listede Yok\"");
            await app.Do("type \"Okulunuzun Adını Giriniz\" Yeni Ortaokul");
            await app.Do("tap \"Okulu Kaydet ve Seç\"");
            await app.Do("tap \"KVKK Bilgilendirme Metni'ni Okudum, Anladım. *\"");
            Assert.Contains("== Sınıf Değiştir ==", await app.Do("tap \"Kayıt Ol\""));
            await app.Do("pick \"Sınıf Seçiniz\" 5-6. Sınıflar");
            await app.Do("tap \"Matematik\"");
            Assert.Contains("== Ana Sayfa ==", await app.Do("tap \"Kaydet ve Kapat\""));

            var user = app.State.UserByEmail("elif.sahin@calrerel.test");
            Assert.Equal(new[] { 10 }, user.Roles);
            Assert.Equal("Yeni Ortaokul", app.State.Schools.Single(s => s.Id == user.SchoolId).Name);
            Assert.Equal(new[] { 5, 6, 101 }, user.GroupIds.OrderBy(i => i));
        }

        [Fact]
        public async Task StudentRegistersIntoAClassAndSignsInWithTheNumber()
        {
            await using var app = await Start();
            await app.Do("tap \"Öğrenci Girişi\"");
            await app.Do("tap \"Kayıt Ol\"");
            await app.Do("type \"Ad\" Deniz");
            await app.Do("type \"Soyad\" Aksoy");
            await app.Do("type \"Öğrenci Numarası\" 150");
            await app.Do("type \"Parola\" gizli12");
            await app.Do("type \"Parola Tekrar\" gizli13");
            Assert.Contains("Parolalar uyuşmuyor, Okul Seçilmeli, Sınıf Seçilmeli", await app.Do("tap \"Kaydol\""));
            await app.Do("type \"Parola Tekrar\" gizli12");
            await app.Do("tap \"Okul Seç\"");
            await app.Do("pick \"İli\" Ankara");
            await app.Do("pick \"İlçeyi\" Çankaya");
            await app.Do("tap \"Atatürk Ortaokulu\"");
            await app.Do("pick \"Sınıf Seçiniz\" 7. Sınıf");
            Assert.Contains("Kaydınız oluşturuldu", await app.Do("tap \"Kaydol\""));
            Assert.Equal(new[] { 7 }, app.State.Users.Single(u => u.StudentNumber == "150").GroupIds);

            await app.Do("tap \"Öğrenci Numarası ile\"");
            await app.Do("type \"Öğrenci Numarası\" 150");
            Assert.Contains("Okul seçilmeli.", await app.Do("type \"Şifre\" gizli12"));   // the password's Done key signs in
            await app.Do("tap \"Okul Seç\"");
            await app.Do("pick \"İli\" Ankara");
            await app.Do("pick \"İlçeyi\" Çankaya");
            await app.Do("tap \"Atatürk Ortaokulu\"");
            Assert.Contains("== Ana Sayfa ==", await app.Do("tap \"Giriş Yap\""));
        }

        [Fact]
        public async Task PasswordIsResetWithTheMailedCode()
        {
            await using var app = await Start();
            await app.Do("tap 1");
            await app.Do("tap \"Şifremi Unuttum\"");
            await app.Do("type \"E-posta\" zeynep.celik@calrerel.test");
            Assert.Contains("== Kod Doğrulama ==", await app.Do("tap \"Kod Gönder\""));
            await app.Do("type \"Doğrulama kodu\" 000000");
            var log = await app.Do("tap \"Kodu Doğrula\"");
            await app.Do("type \"Doğrulama kodu\" " + app.State.Outbox.Last().Body);
            Assert.Contains("== Yeni Şifre ==", await app.Do("tap \"Kodu Doğrula\""));
            await app.Do("type \"Yeni şifre\" yeni123");
            await app.Do("type \"Yeni şifre (tekrar)\" yeni123");
            var done = await app.Do("tap \"Şifremi Yenile\"");
            Assert.Contains("Parolanız başarıyla değiştirlmiştir.", done);
            Assert.Contains("E-posta adresi ile doğrulama kodu eşleşmiyor.", log);
            Assert.Equal("yeni123", app.State.UserByEmail("zeynep.celik@calrerel.test").Password);
        }
    }
}
