/*
 * Exercises the books area of the app end to end: the catalogue with its filter, search, sharing
 * and in-app shop browser, page-by-page and flip-book reading, a book's exam, activities,
 * activation codes, video lessons and smart books. Every test starts a fresh app and server, signs
 * in as the same seeded student, and mostly reaches its page through the side menu via MenuEntry.
 * Screens are read back as the text the phone's commands return. Some checks go past the screen:
 * RegisterCodes and the favourite and activation asserts seed or read the server's State directly,
 * OnMain runs navigation and canvas touches on the app's main thread, and Find locates the drawing
 * canvas in the current page's element tree.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Core.Models.Books;
using CalreRel.Core.ViewModels.Books;
using MvvmCross;
using MvvmCross.Navigation;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace CalreRel.Tests.Jobs
{
    /// <summary>Books and content: catalogue, reading, activities, browser, activation codes, packages, video lessons, smart books.</summary>
    public class BooksTests
    {
        static async Task<AppOnPhone> Student()
        {
            var app = await AppOnPhone.Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            return app;
        }

        /// <summary>Opens the side menu and taps one of its entries.</summary>
        internal static async Task<string> MenuEntry(AppOnPhone app, string entry)
        {
            await app.Do("menu");
            // Returns the screen shown after the tap, which callers assert on as the entry's first
            // page.
            return await app.Do($"tap \"{entry}\"");
        }

        static Task<string> Books(AppOnPhone app) => MenuEntry(app, "Kitaplar");

        [Fact]
        public async Task CatalogueIsGroupedSearchedAndOpensABookToBuyAndShare()
        {
            await using var app = await Student();

            var list = await Books(app);
            Assert.Contains("header: 8. Sınıf", list);
            Assert.Contains("header: 6. Sınıf", list);
            Assert.Contains("row: 6. Sınıf Fen Bilimleri Soru Bankası", list);

            // The filter page: a class and "with solutions" narrow the list; reset brings all back.
            await app.Do("tap Filtrele");
            // Pick with only the picker's title lists its choices; pick with a number then chooses
            // by that list's numbering, so 1 selects 6. Sınıf.
            Assert.Contains("choices: 1) 6. Sınıf  2) 8. Sınıf", await app.Do("pick \"Sınıf Seçiniz\""));
            await app.Do("pick \"Sınıf Seçiniz\" 1");
            // Tapping the check box toggles it, and the returned screen shows it ticked.
            Assert.Contains("checkbox: [x]", await app.Do("tap \"Çözümlü Kitapları Göster\""));
            var filtered = await app.Do("tap \"Filtreyi Uygula\"");
            Assert.Contains("row: 6. Sınıf Fen Bilimleri Soru Bankası", filtered);
            // With 6. Sınıf and solutions only, both the 8th-grade books and the exam set drop out
            // of the list.
            Assert.DoesNotContain("8. Sınıf", filtered);
            Assert.DoesNotContain("Deneme Seti", filtered);
            // Reopening the filter shows the class still chosen, so the filter keeps its state
            // between openings.
            Assert.Contains("picker [Sınıf Seçiniz]: 6. Sınıf", await app.Do("tap Filtrele"));
            Assert.Contains("header: 8. Sınıf", await app.Do("tap \"Filtreyi Sıfırla ve Kapat\""));

            // The lowercase query türkçe still matches the capitalised title, and books without it
            // drop out.
            var found = await app.Do("type \"Kitabınızı Arayın\" türkçe");
            Assert.Contains("row: LGS Türkçe Konu Anlatımlı", found);
            Assert.DoesNotContain("Fen Bilimleri", found);

            await app.Do("type \"Kitabınızı Arayın\" matematik");
            // The book's detail lists its units, each row joining a unit name and a number with a
            // bar.
            var detail = await app.Do("tap \"LGS Matematik Soru Bankası\"");
            Assert.Contains("row: Asal Çarpanlara Ayırma | 2", detail);
            Assert.Contains("row: Üslü İfadeler | 6", detail);

            // Item 1 on the detail page shares the book; the phone records the share with the
            // title and the shop address built from the server's URL.
            Assert.Contains("opened: share: LGS Matematik Soru Bankası: " + app.State.ServerUrl + "/shop/lgs-matematik-soru-bankasi", await app.Do("tap 1"));

            // The shop opens in the in-app browser, which shares its address.
            var shop = await app.Do("tap \"Kitabı Satın Al\"");
            Assert.Contains("web: " + app.State.ServerUrl + "/shop/lgs-matematik-soru-bankasi", shop);
            // Item 4 on the browser page shares the address it shows.
            Assert.Contains("opened: share:", await app.Do("tap 4"));
        }

        [Fact]
        public async Task ABookIsReadPageByPageOrAsAFlipBook()
        {
            await using var app = await Student();
            await Books(app);
            await app.Do("tap \"LGS Matematik Soru Bankası\"");

            var review = await app.Do("tap \"Kitabı İncele\"");
            // The review starts at page 1, and its note names the 1st and 3rd pages, the range the
            // stepping below stays within.
            Assert.Contains("picker [Sayfa]: 1", review);
            Assert.Contains("1. ile 3. sayfaları", review);
            // The two glyph buttons step the page picker: forward twice reaches 3, back once
            // returns to 2.
            Assert.Contains("picker [Sayfa]: 2", await app.Do("tap \"\U000F0B2B\""));
            Assert.Contains("picker [Sayfa]: 3", await app.Do("tap \"\U000F0B2B\""));
            Assert.Contains("picker [Sayfa]: 2", await app.Do("tap \"\U000F0B29\""));

            // Two backs leave the reader and then the detail page, returning to the catalogue.
            await app.Do("back");
            await app.Do("back");
            await app.Do("tap \"LGS Türkçe Konu Anlatımlı\"");
            // This book opens as a flip book in the web view instead of the page picker.
            Assert.Contains("web: " + app.State.ServerUrl + "/digital/flipbook/2", await app.Do("tap \"Kitabı İncele\""));
        }

        [Fact]
        public async Task ABooksExamOpensItsPreviewAndIsSolvedToItsResult()
        {
            await using var app = await Student();
            await Books(app);
            await app.Do("tap \"6. Sınıf Matematik Deneme Seti\"");
            // The exam's preview lists each lesson with its question count; this one has 4.
            Assert.Contains("row: Matematik | 4 Soru", await app.Do("tap \"Matematik Deneme 1\""));
            await app.Do("tap \"Sınava Başla\"");
            await app.Do("2");                       // solve in the app
            await app.Do("tap \"Sınava Başla\"");   // starts the timer
            await app.Do("tap C");
            await app.Do("tap \"Sınavı Bitir\"");
            // Evet confirms ending the exam, and the result page then shows the Matematik row with
            // its counts after the single answer given.
            Assert.Contains("row: Matematik | 1 | 0 | 3 | 1", await app.Do("Evet"));
        }

        [Fact]
        public async Task ABookActivityShowsTheServedActivityPage()
        {
            await using var app = await Student();

            // The QR scanner (no page in this build) opens it so; here with the activity's id.
            await app.Phone.OnMain(() => Mvx.IoCProvider.Resolve<IMvxNavigationService>()
                .Navigate<BookActivitiesViewModel, Tuple<BookActivityModel, int?>>(Tuple.Create((BookActivityModel)null, (int?)1)));
            // Navigating from the test returns no screen, so show reads the page now on top; the
            // null model with id 1 makes the page load activity 1, whose address appears in its
            // web view.
            var screen = await app.Do("show");

            Assert.Contains("== Kesir Modelleri Etkinliği ==", screen);
            Assert.Contains("web: " + app.State.ServerUrl + "/digital/activities/1", screen);
        }

        /// <summary>Codes registered for the student, put on the stand-in by the test (the seed registers none, and the server refuses every new one).</summary>
        internal static void RegisterCodes(AppOnPhone app) => app.State.UserActivations.AddRange(new[]
        {
            new Server.UserActivation { UserACtivationId = 1, UserId = 4, Code = "482913", ActivationCodeType = 10, BookType = 10, EntityId = 1, EntityName = "LGS Matematik Soru Bankası" },
            new Server.UserActivation { UserACtivationId = 2, UserId = 4, Code = "730155", ActivationCodeType = 30, EntityId = 1, EntityName = "LGS Hazırlık Paketi", ExpireDate = new DateTime(2030, 6, 30) },
            new Server.UserActivation { UserACtivationId = 3, UserId = 4, Code = "119204", ActivationCodeType = 40, EntityId = 1, EntityName = "LGS Matematik Video Dersleri", ExpireDate = new DateTime(2023, 6, 30) },
        });

        [Fact]
        public async Task ActivationCodesAreListedANewCodeIsRefusedAndAPackageOpens()
        {
            await using var app = await Student();
            // The three codes cover a book code without an expiry date, a package code whose
            // expiry lies ahead and a video code whose expiry has passed, all for user 4.
            RegisterCodes(app);
            // Kept to prove that the refused code adds nothing on the server.
            int count = app.State.UserActivations.Count;

            var list = await MenuEntry(app, "Etkinlik Kodları");
            // A code without an expiry date is listed as Süresiz; one with a date shows it in
            // day.month.year form.
            Assert.Contains("482913 | Süresiz | LGS Matematik Soru Bankası", list);
            Assert.Contains("119204 | 30.06.2023", list);

            await app.Do("tap \"Kod Ekle\"");
            // The new code is typed into the prompt that Kod Ekle raises, and the server refuses
            // it.
            Assert.Contains("Aktivasyon kodu geçersiz", await app.Do("111222"));
            Assert.Equal(count, app.State.UserActivations.Count);

            // A code's row, and its delete button on the line below.
            int Row(string code) => app.Phone.Items.Single(i => i.Kind == "row" && i.Text.Contains(code)).Number;
            // Row uses Single, so it throws unless exactly one row holds the code; tapping the
            // expired video code's row gives the expiry message instead of opening it.
            Assert.Contains("Aktivasyon kodunuzun kullanım süresi dolmuş.", await app.Do($"tap {Row("119204")}"));

            // Row + 1 is the delete button listed right after the row; answer 1 confirms, after
            // which both the list and the server lose the code.
            await app.Do($"tap {Row("119204") + 1}");
            var deleted = await app.Do("1");
            Assert.Contains("Aktivasyon kodu silindi.", deleted);
            Assert.DoesNotContain("119204", deleted);
            Assert.DoesNotContain(app.State.UserActivations, a => a.Code == "119204");

            // A package code opens the package's contents.
            var package = await app.Do($"tap {Row("730155")}");
            // The package's row opens its contents, with its books in rows and a separate Video
            // Dersler tab; a book there opens its usual detail.
            Assert.Contains("row: LGS Türkçe Konu Anlatımlı 8. Sınıf - Türkçe", package);
            Assert.Contains("tab: Video Dersler", package);
            Assert.Contains("row: Asal Çarpanlara Ayırma | 2", await app.Do("tap \"LGS Matematik Soru Bankası\""));
        }

        [Fact]
        public async Task VideoLessonsOpenTheirContentsAndTheVideoPage()
        {
            await using var app = await Student();

            var list = await MenuEntry(app, "Video Dersler");
            Assert.Contains("row: 6. Sınıf Fen Video Dersleri", list);
            // The list spans grades, and the LGS lessons open contents grouped under unit headers.
            var contents = await app.Do("tap \"LGS Matematik Video Dersleri\"");
            Assert.Contains("header: Üslü İfadeler", contents);
            Assert.Contains("row: EBOB ve EKOK", contents);

            var video = await app.Do("tap \"EBOB ve EKOK\"");
            Assert.Contains("== EBOB ve EKOK ==", video);
            // The video page's web view loads the preview address the server built for the lesson,
            // with its code and key.
            Assert.Contains("web: https://lessons.example/VideoLessons/VideoLessonView/PreviewVideo?id=1&code=vd12&key=0a000000-0000-4000-8000-000000000004", video);
        }

        [Fact]
        public async Task ASmartBookSavesPenStrokesKeepsLastPageAndFavouriteShowsAnswersAndOpensOffline()
        {
            await using var app = await Student();
            await MenuEntry(app, "Akıllı Kitaplar");

            // The smart book opens at page 1; Sonraki moves to page 2, the page later shown as
            // kept.
            Assert.Contains("label: Sayfa 1", await app.Do("tap \"Akıllı Kitap LGS Matematik\""));
            await app.Do("tap Sonraki");
            // Kalem puts the canvas in pen mode before the touches below.
            await app.Do("tap Kalem");
            // Touches go through SendTouch on the main thread: id 1 is pressed at (10, 10), moved
            // to (80, 90) and released there, drawing one line.
            await app.Phone.OnMain(() =>
            {
                var canvas = Find<SKCanvasView>(app.Phone.CurrentPage);
                canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Pressed, new SKPoint(10, 10), true));
                canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Moved, new SKPoint(80, 90), true));
                canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Released, new SKPoint(80, 90), false));
            });
            // The eraser wipes only where it goes: the pen stroke stays.
            await app.Do("tap Silgi");
            // The eraser's path from (200, 300) to (250, 350) is far from the pen line, whose
            // point at x = 45 lies at y = 10 + 35 × 80 / 70 = 50; pixel (45, 50) of the canvas's
            // last snapshot must still be drawn.
            Assert.True(await app.Phone.OnMain(() =>
            {
                var canvas = Find<SKCanvasView>(app.Phone.CurrentPage);
                canvas.SendTouch(new SKTouchEventArgs(2, SKTouchAction.Pressed, new SKPoint(200, 300), true));
                canvas.SendTouch(new SKTouchEventArgs(2, SKTouchAction.Moved, new SKPoint(250, 350), true));
                canvas.SendTouch(new SKTouchEventArgs(2, SKTouchAction.Released, new SKPoint(250, 350), false));
                return SKBitmap.FromImage(canvas.LastSnapshot).GetPixel(45, 50).Alpha > 0;
            }));
            // Saving shows a toast; at this point both the pen line and the eraser path have been
            // drawn as strokes.
            Assert.Contains("Çizimleriniz Kaydedildi", await app.Do("tap Kaydet"));
            // A stroke taken back is no longer stored once the page is saved again.
            await app.Do("tap \"Geri Al\"");
            await app.Do("tap Kaydet");
            // After the undo and the second save, exactly one of the two strokes drawn is left, as
            // Single requires; the view model is reached through the current page cast to
            // SmartBookPage.
            Assert.Single(CalreRel.Core.Helpers.CommonExtensions.GetStrokes(((CalreRel.Core.Pages.SmartBook.SmartBookPage)app.Phone.CurrentPage).ViewModel));

            Assert.Contains("Kitap favorilerden çıkarıldı.", await app.Do("tap Favori"));   // the seed's favourite
            // The removal reaches the server's FavoriteBooks, where user 4 and book 101 identify
            // the student and this smart book.
            Assert.DoesNotContain(app.State.FavoriteBooks, f => f.UserId == 4 && f.BookId == 101);
            Assert.Contains("Kitap favorilere eklendi.", await app.Do("tap Favori"));
            Assert.Contains(app.State.FavoriteBooks, f => f.UserId == 4 && f.BookId == 101);

            // Test mode: the page's first question, its answer and solution.
            var test = await app.Do("tap \"\U000F0756\"");
            Assert.Contains("button: Cevap", test);
            Assert.Contains("button: D", test);
            Assert.Contains("Doğru Cevap : B", await app.Do("tap Cevap"));
            // Cevap revealed the question's key; tapping the other glyph button swaps it for a
            // different glyph.
            Assert.Contains("button: \U000F06D1", await app.Do("tap \"\U000F06D0\""));

            await app.Do("tap Kapat");
            var again = await app.Do("tap \"Akıllı Kitap LGS Matematik\"");
            // Closing and reopening brings back page 2 and, because strokes were saved, the button
            // that deletes them.
            Assert.Contains("label: Sayfa 2", again);
            Assert.Contains("button: Kayıtlı Çizimleri Sil", again);

            // İndir keeps the book on the phone, which the offline opening below relies on.
            Assert.Contains("Kitap indirildi", await app.Do("tap İndir"));

            // Offline the downloaded book opens at its kept page with its strokes.
            await app.Do("offline");
            // The phone's network is now off; Kapat closes the book so the list is opened again
            // from the menu.
            await app.Do("tap Kapat");
            await MenuEntry(app, "Akıllı Kitaplar");
            await app.Do("2");   // go on offline
            var offline = await app.Do("tap \"Akıllı Kitap LGS Matematik\"");
            Assert.Contains("label: Sayfa 2", offline);
            Assert.Contains("button: Kayıtlı Çizimleri Sil", offline);
            // Sil removes the downloaded copy.
            Assert.Contains("Kitap silindi", await app.Do("tap Sil"));
        }

        /// <summary>
        /// Searches depth first through LogicalChildren and, failing that, a ContentPage's Content;
        /// it returns null when nothing matches, which would make the touch calls above throw.
        /// </summary>
        static T Find<T>(Element root) where T : Element =>
            root is T t ? t : root.LogicalChildren.Select(Find<T>).FirstOrDefault(x => x != null)
                ?? (root is ContentPage p && p.Content != null ? Find<T>(p.Content) : null);
    }
}
