using System;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Core.ViewModels.Main;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace CalreRel.Tests.Jobs
{
    public class BooksTests
    {
        readonly ITestOutputHelper _out;
        public BooksTests(ITestOutputHelper output) { _out = output; }

        /// <summary>A side-menu entry that LeftMenuPage.xaml does not bind: its menu command, run as the menu would.</summary>
        static async Task<string> MenuEntry(AppOnPhone app, Func<LeftMenuViewModel, System.Windows.Input.ICommand> entry)
        {
            await app.Phone.OnMain(() =>
            {
                Page page = Application.Current.MainPage;
                while (page is NavigationPage n) page = n.CurrentPage;
                entry((LeftMenuViewModel)((MasterDetailPage)page).Master.BindingContext).Execute(null);
            });
            return await app.Do("show");
        }

        async Task<string> Do(AppOnPhone app, string cmd) { var s = await app.Do(cmd); _out.WriteLine("> " + cmd + "\n" + s); return s; }

        [Fact]
        public async Task Explore()
        {
            var j = "{\"Id\":2,\"VideoId\":12,\"Title\":\"EBOB ve EKOK\",\"Duration\":845,\"Code\":\"vd12\",\"IsCanWatch\":{\"Results\":[{\"Status\":1,\"Description\":\"\",\"RedirectUrl\":null}],\"ExtraData\":null,\"IsSuccess\":true,\"Status\":1,\"Description\":\"\",\"RedirectUrl\":null},\"PreviousVideoId\":11,\"NextVideoId\":13}";
            try { Newtonsoft.Json.JsonConvert.DeserializeObject<CalreRel.Core.Models.VideoLessons.VideoLessonItemModel>(j); _out.WriteLine("deser ok"); } catch (Exception e) { _out.WriteLine(e.ToString()); }
            await using var app = await AppOnPhone.Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            _out.WriteLine(await MenuEntry(app, m => m.ShowActivationCodesCommand));
            await Do(app, "tap 5");
            await Do(app, "tap 4");
            await Do(app, "show");
            _out.WriteLine(await MenuEntry(app, m => m.ShowVideoLessonsCommand));
            await Do(app, "tap \"LGS Matematik Video\"");
            await Do(app, "tap \"EBOB\"");
            _out.WriteLine(await MenuEntry(app, m => m.ShowSmartBooksViewModelCommand));
            await Do(app, "tap \"Akıllı Kitap LGS\"");
            await Do(app, "tap Sonraki");
            await Do(app, "tap 4");
        }
    }
}
