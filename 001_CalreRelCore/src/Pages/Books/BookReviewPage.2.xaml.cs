/*
 * Shown as a navigation-wrapped detail page, this view sets its view model's page-changed callback
 * once, on first appearance, then runs the base appearing logic.
 */
using CalreRel.Core.Models.Books;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.Books;

namespace CalreRel.Core.Pages.Books
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookReviewPage : MvxContentPage<BookReviewViewModel>
    {
        public BookReviewPage()
        {
            _firstTime = true;

            InitializeComponent();
        }


        protected override void OnAppearing()
        {
            // The flag, set true in the constructor, stops the callback being reassigned each time
            // the page reappears.
            if (_firstTime)
            {
                ViewModel.OnPageChanged = page =>
                {

                };
                _firstTime = false;
            }
            base.OnAppearing();
        }
    }
}
