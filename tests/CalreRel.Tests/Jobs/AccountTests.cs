/*
 * These xUnit tests drive the app through text commands such as tap, type, pick, menu, back,
 * offline and launch, and check the screen text that each command returns. They cover sign-in,
 * offline sign-in, social sign-in, student sign-in, both kinds of registration, password reset,
 * the profile, settings, the About page, sign-out and token refresh. Each test gets a fresh app
 * from Start. Between commands a test reads or changes the server's data through app.State, either
 * to set up a case or to check what the app sent. The order of commands within a test matters,
 * because each command acts on the screen that the previous one left open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace CalreRel.Tests.Jobs
{
    /// <summary>Sign in, student sign in, registration, password reset, class choice, profile, menu, sign out.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Builds the starting app for every test in this class. The settings change is made before
        /// any command runs, so the home page is first built with it already in force.
        /// </summary>
        static async Task<AppOnPhone> Start()
        {
            var app = await AppOnPhone.Start();
            app.State.AppSettings["ShowSmartBooks"] = false;   // the home page's favourite smart books are another area's call
            return app;
        }

        /// <summary>Backs out of the app until it closes, then starts it again on the same data.</summary>
        static async Task<string> Relaunch(AppOnPhone app)
        {
            // Sends at most nine "back" commands and stops early once the returned screen reports
            // that the app is closed. If nine are not enough, "launch" is sent anyway, so a test
            // that expects a fresh start would then see whatever screen was still open.
            for (int i = 0; i < 9 && !(await app.Do("back")).Contains("the app is closed"); i++) { }
            return await app.Do("launch");
        }

        [Fact]
        public async Task SignInNeedsBothFieldsShowsTheServersErrorAndOpensTheMenuOfTheSettings()
        {
            await using var app = await Start();
            // This is turned off before the menu is built, which is why the menu checked at the
            // end of the test has no "İletişim" entry.
            app.State.AppSettings["ShowContact"] = false;
            await app.Do("tap 1");
            // With both fields still empty, this message comes back on the first tap.
            Assert.Contains("Lütfen e-posta adresinizi ve şifrenizi girin.", await app.Do("tap \"Giriş Yap\""));
            await app.Do("type \"E-posta\" ali.demir@calrerel.test");
            await app.Do("type \"Şifre\" yanlis");
            // A wrong password gets as far as the server, and its error text is shown as it is.
            Assert.Contains("E-posta adresi veya parola hatalı.", await app.Do("tap \"Giriş Yap\""));
            await app.Do("type \"Şifre\" ogrenci1");
            // The correct password lands on the home page. The menu checked next shows the
            // signed-in user's name.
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
            // Sign-out asks for confirmation first, and the answer "1" confirms it, as the
            // sign-out test below shows.
            await app.Do("tap \"Çıkış Yap\"");
            Assert.Contains("PublicHomePage", await app.Do("1"));
            // The app goes offline only after one online sign-in, so the only thing the offline
            // check can compare against is the password kept from that sign-in.
            await app.Do("offline");
            await app.Do("tap 1");
            await app.Do("type \"Şifre\" yanlis1");
            await app.Do("tap \"Giriş Yap\"");
            Assert.Contains("Parola hatalı.", await app.Do("2"));   // "Çevrimdışı Devam Et"
            await app.Do("type \"Şifre\" ogrenci1");
            await app.Do("tap \"Giriş Yap\"");
            Assert.Contains("== Ana Sayfa ==", await app.Do("2"));
            // Once signed in offline, the menu leaves out the online exams entry.
            Assert.DoesNotContain("Online Sınavlar", await app.Do("menu"));
        }

        [Fact]
        public async Task SocialSignInRegistersANewUserWithTheRoleAndFindsItAgain()
        {
            await using var app = await Start();
            await app.Do("tap 1");
            // Connecting with a social account asks for the user type before anything else.
            Assert.Contains("Kullanıcı Tipini Seçiniz", await app.Do("tap \"Google ile Bağlan\""));
            Assert.Contains("[sign-in] Google hesabı: e-posta adresi", await app.Do("2"));   // Öğrenciyim
            // The answers to the account prompt are the e-mail address and then the name. An
            // unknown e-mail creates a user and opens the class-change page.
            await app.Do("zeynep.kaya@example.test");
            Assert.Contains("== Sınıf Değiştir ==", await app.Do("Zeynep Kaya"));
            await app.Do("tap \"6. Sınıf\"");
            await app.Do("tap \"Kaydet ve Kapat\"");
            Assert.Contains("Zeynep Kaya", await app.Do("menu"));
            var user = app.State.UserByEmail("zeynep.kaya@example.test");
            // The role list holds only the value chosen at the user-type prompt during this first
            // social sign-up.
            Assert.Equal(new[] { 20 }, user.Roles);

            await app.Do("tap \"Çıkış Yap\"");
            await app.Do("1");
            await app.Do("tap 1");
            await app.Do("tap \"Apple ile Bağlan\"");
            Assert.Contains("[sign-in] Apple Kimliği: e-posta adresi", await app.Do("1"));   // Öğretmenim: the account is found as it is
            await app.Do("zeynep.kaya@example.test");
            Assert.Contains("== Ana Sayfa ==", await app.Do("Zeynep Kaya"));
            // The second social sign-in picks a different type, yet the roles stay as they were,
            // because the existing account is found by its e-mail.
            Assert.Equal(new[] { 20 }, app.State.UserByEmail("zeynep.kaya@example.test").Roles);
            // Exactly one user has this e-mail, so finding the account again did not create a
            // second record.
            Assert.Single(app.State.Users, u => u.Email == "zeynep.kaya@example.test");

            await app.Do("menu");
            await app.Do("tap \"Çıkış Yap\"");
            await app.Do("1");
            await app.Do("tap 1");
            await app.Do("tap \"Facebook ile Bağlan\"");
            await app.Do("2");
            // Sending an empty answer to the account prompt makes the social sign-in fail with
            // this message.
            Assert.Contains("Sosyal hesapla giriş yapılamadı.", await app.Do(""));
        }

        [Fact]
        public async Task StudentSignsInWithSchoolAndNumber()
        {
            await using var app = await Start();
            Assert.Contains("button: Çözümler", await app.Do("tap \"Öğrenci Girişi\""));   // ShowSolutionsEveryone is served on
            await app.Do("tap \"Öğrenci Numarası ile\"");
            await app.Do("type \"Öğrenci Numarası\" 101");
            await app.Do("type \"Şifre\" ogrenci1");
            // A number and a password alone are not enough: the school must also be picked.
            Assert.Contains("Okul seçilmeli.", await app.Do("tap \"Giriş Yap\""));
            await app.Do("tap \"Okul Seç\"");
            // The school list narrows step by step: first the province, then the district, then
            // the school itself.
            await app.Do("pick \"İli\" Ankara");
            await app.Do("pick \"İlçeyi\" Çankaya");
            Assert.Contains("label: Atatürk Ortaokulu", await app.Do("tap \"Atatürk Ortaokulu\""));
            Assert.Contains("== Ana Sayfa ==", await app.Do("tap \"Giriş Yap\""));

            // Offline, the stored student is found by the whole number, then the password is checked.
            await app.Do("menu");
            await app.Do("tap \"Çıkış Yap\"");
            await app.Do("1");
            await app.Do("offline");
            await app.Do("tap \"Öğrenci Girişi\"");
            await app.Do("tap \"Öğrenci Numarası ile\"");
            // "1" is only the start of the stored number "101", so the offline lookup in the next
            // assertion finds no stored sign-in for it.
            await app.Do("type \"Öğrenci Numarası\" 1");
            await app.Do("type \"Şifre\" ogrenci1");
            await app.Do("tap \"Okul Seç\"");
            await app.Do("pick \"İli\" Ankara");
            await app.Do("pick \"İlçeyi\" Çankaya");
            await app.Do("tap \"Atatürk Ortaokulu\"");
            await app.Do("tap \"Giriş Yap\"");
            Assert.Contains("Bu hesap için çevrimdışı giriş bilgisi bulunamadı.", await app.Do("2"));
            await app.Do("type \"Öğrenci Numarası\" 101");
            await app.Do("tap \"Giriş Yap\"");
            await app.Do("2");
            // After the number is corrected, two answers of "2" are needed before the home page
            // appears.
            Assert.Contains("== Ana Sayfa ==", await app.Do("2"));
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
            // The missing phone number and the missing school are reported together in one
            // message, separated by a comma.
            Assert.Contains("Telefon numarası boş bırakılamaz, Okul seçilmedi", await app.Do("tap \"Kayıt Ol\""));
            await app.Do("type \"Telefon Numaranız\" 05551112233");
            await app.Do("tap 20");   // the school line
            await app.Do("pick \"İli\" Ankara");
            await app.Do("pick \"İlçeyi\" Çankaya");
            // No school matches, so a new one is typed in and saved. It becomes the user's school,
            // as checked against app.State.Schools further down.
            await app.Do("tap \"Okulum Listede Yok\"");
            await app.Do("type \"Okulunuzun Adını Giriniz\" Yeni Ortaokul");
            await app.Do("tap \"Okulu Kaydet ve Seç\"");
            // The consent checkbox is ticked before the second "Kayıt Ol" tap, and that tap moves
            // on to class choice.
            await app.Do("tap \"KVKK Bilgilendirme Metni'ni Okudum, Anladım. *\"");
            Assert.Contains("== Sınıf Değiştir ==", await app.Do("tap \"Kayıt Ol\""));
            await app.Do("pick \"Sınıf Seçiniz\" 5-6. Sınıflar");
            await app.Do("tap \"Matematik\"");
            Assert.Contains("== Ana Sayfa ==", await app.Do("tap \"Kaydet ve Kapat\""));

            var user = app.State.UserByEmail("elif.sahin@calrerel.test");
            // The chosen type, "1", is stored as this single role value.
            Assert.Equal(new[] { 10 }, user.Roles);
            Assert.Equal("Yeni Ortaokul", app.State.Schools.Single(s => s.Id == user.SchoolId).Name);
            // Sorting makes the check independent of the stored order. The class-range pick and
            // the lesson pick together give these three group ids.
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
            // Three problems are reported together in a single message: the passwords differ, and
            // both the school and the class are missing.
            Assert.Contains("Parolalar uyuşmuyor, Okul Seçilmeli, Sınıf Seçilmeli", await app.Do("tap \"Kaydol\""));
            await app.Do("type \"Parola Tekrar\" gizli12");
            await app.Do("tap \"Okul Seç\"");
            await app.Do("pick \"İli\" Ankara");
            await app.Do("pick \"İlçeyi\" Çankaya");
            await app.Do("tap \"Atatürk Ortaokulu\"");
            await app.Do("pick \"Sınıf Seçiniz\" 7. Sınıf");
            Assert.Contains("Kaydınız oluşturuldu", await app.Do("tap \"Kaydol\""));
            // The new student is found by the typed number, and the picked class is stored as the
            // student's only group.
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
            // This first attempt's screen is kept in log and checked only at the end, after the
            // reset has gone through.
            await app.Do("type \"Doğrulama kodu\" 000000");
            var log = await app.Do("tap \"Kodu Doğrula\"");
            // The correct code is read from the body of the last message in the server's outbox,
            // which is the one the reset request sent.
            await app.Do("type \"Doğrulama kodu\" " + app.State.Outbox.Last().Body);
            Assert.Contains("== Yeni Şifre ==", await app.Do("tap \"Kodu Doğrula\""));
            await app.Do("type \"Yeni şifre\" yeni123");
            await app.Do("type \"Yeni şifre (tekrar)\" yeni123");
            var done = await app.Do("tap \"Şifremi Yenile\"");
            Assert.Contains("Parolanız başarıyla değiştirlmiştir.", done);
            Assert.Contains("E-posta adresi ile doğrulama kodu eşleşmiyor.", log);
            // The server's stored password is now the new one.
            Assert.Equal("yeni123", app.State.UserByEmail("zeynep.celik@calrerel.test").Password);
        }

        [Fact]
        public async Task ProfileIsReSyncedRenamedThePasswordChangedWithTheOldOneCheckedAndTheAccountDeleted()
        {
            await using var app = await Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            await app.Do("menu");
            await app.Do("tap \"Ali Demir\"");
            var ali = app.State.UserByEmail("ali.demir@calrerel.test");
            // The class is changed on the server side before the re-sync, so the label that
            // follows can only come from a fresh fetch.
            ali.GroupIds = new List<int> { 7 };
            Assert.Contains("label: Öğrenci 7. Sınıf", await app.Do("tap 2"));   // re-sync
            await app.Do("tap \"Profili Düzenle\"");
            // Types into the fourth item on the screen, which the edit form uses for the first
            // name.
            await app.Do("type 4 Ali Rıza");
            Assert.Contains("label: Ali Rıza Demir", await app.Do("tap \"Kaydet ve Kapat\""));
            await app.Do("tap \"Şifre Değiştir\"");
            await app.Do("type \"Mevcut şifre\" yanlis");
            await app.Do("type \"Yeni şifre\" yeni123");
            await app.Do("type \"Yeni şifre (tekrar)\" yeni123");
            // The new password is not saved while the current one is wrong; the form stays open,
            // so only that field is typed again.
            Assert.Contains("Mevcut parolanız hatalı.", await app.Do("tap \"Kaydet ve Kapat\""));
            await app.Do("type \"Mevcut şifre\" ogrenci1");
            Assert.Contains("Parolanız başarıyla değiştirildi.", await app.Do("tap \"Kaydet ve Kapat\""));
            await app.Do("tap 2");
            await app.Do("tap \"Hasabımı Kaldır\"");
            // Account removal asks for confirmation first; "1" confirms it.
            Assert.Contains("[alert] Hesabınız silinmiştir.", await app.Do("1"));
            // The user object fetched before the edits now shows all three changes: the new name,
            // the new password and the deleted flag.
            Assert.Equal(("Ali Rıza", "yeni123", true), (ali.FirstName, ali.Password, ali.IsDeleted));
            // Once the account is deleted, even the new password is rejected with the ordinary
            // sign-in error.
            Assert.Contains("E-posta adresi veya parola hatalı.", await app.SignIn("ali.demir@calrerel.test", "yeni123"));
        }

        [Fact]
        public async Task SettingsAreKeptOnThePhoneAndNotificationsOffEndThePushSubscription()
        {
            await using var app = await Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            await app.Do("menu");
            await app.Do("tap \"Ali Demir\"");
            await app.Do("tap 1");
            await app.Do("tap 3");   // Bildirimler
            await app.Do("tap 7");   // Çevrimdışı Kullanım
            // Switching notifications off ends the OneSignal push subscription straight away,
            // without waiting for a relaunch.
            Assert.False(Com.OneSignal.PhoneHooks.Subscribed);
            await Relaunch(app);
            await app.Do("menu");
            await app.Do("tap \"Ali Demir\"");
            var page = await app.Do("tap 1");
            // After the relaunch, the two switches still show the values set before it. This shows
            // that the settings are read back from the phone.
            Assert.Contains("2. row: Bildirimler\n  3. switch: off", page);
            Assert.Contains("6. row: Çevrimdışı Kullanım\n  7. switch: on", page);
        }

        [Fact]
        public async Task AdminOpensTheAboutPageFromTheMenuHeader()
        {
            await using var app = await Start();
            await app.SignIn("admin@calrerel.test", "admin123");
            await app.Do("menu");
            // The first item in the admin's menu is the header, and tapping it opens the About
            // page.
            var about = await app.Do("tap 1");
            Assert.Contains("== Uygulama Hakkında ==", about);
            Assert.Contains("3. label: Version\n4. label: 1.0.0", about);
            Assert.Contains("web: https://dijital.publisher.example/publichome/devappsysteminfo", about);
        }

        [Fact]
        public async Task SignOutAsksFirstThenForgetsTheUser()
        {
            await using var app = await Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            await app.Do("menu");
            Assert.Contains("dialog: [confirm]", await app.Do("tap \"Çıkış Yap\""));
            // Answering "2" cancels the sign-out and leaves the menu open with the user still
            // shown.
            Assert.Contains("tap: Ali Demir", await app.Do("2"));
            await app.Do("tap \"Çıkış Yap\"");
            Assert.Contains("PublicHomePage", await app.Do("1"));
            // The signed-out user is not restored after a relaunch; the app opens on the public
            // home page.
            Assert.Contains("PublicHomePage", await Relaunch(app));
        }

        [Fact]
        public async Task HomePageRefreshesAnExpiredTokenAndSignsOutAnInactiveUser()
        {
            await using var app = await Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            var ali = app.State.UserByEmail("ali.demir@calrerel.test");
            app.State.AccessTokens.Clear();   // the server has let the access token go
            // The name is changed on the server while the token is invalid. The profile read after
            // the refresh is then expected to show it.
            ali.FirstName = "Alican";
            // The current-user call fails, the refresh grant gives a new token; the home page's
            // pull-to-refresh, started beside the check with the old token, asks about the
            // connection: "Tekrar Kontrol Et".
            Assert.Contains("[confirm] Bağlantı Problemi", await Relaunch(app));
            // Answering "1" to the connection dialog goes on to the home page.
            Assert.Contains("== Ana Sayfa ==", await app.Do("1"));
            await app.Do("menu");
            Assert.Contains("label: Alican Demir", await app.Do("tap \"Ali Demir\""));   // the header keeps the name it was built with; the profile reads the stored user
            // The refresh grant issued exactly one new access token.
            Assert.Single(app.State.AccessTokens);
            ali.IsActive = false;
            var screen = await Relaunch(app);
            // For a user marked inactive, the relaunch ends on the public home page rather than
            // the signed-in one.
            Assert.Contains("PublicHomePage", screen);
            // The home page's refresh, with the token of a user the server no longer serves.
            while (screen.Contains("[confirm] Bağlantı Problemi")) screen = await app.Do("2");
        }
    }
}
