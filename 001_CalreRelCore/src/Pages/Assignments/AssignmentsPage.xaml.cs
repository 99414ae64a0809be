/*
 * Code-behind for an assignments page with a start and an end date filter. Focusing either date's
 * text entry hands focus to its date picker, and choosing a date writes it into the view model's
 * filter and runs the fetch command again.
 */
using CalreRel.Core.ViewModels.Assignments;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Assignments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class AssignmentsPage : MvxContentPage<AssignmentsViewModel>
    {
        public AssignmentsPage()
        {
            InitializeComponent();
        }

        private void startDateFocused(object sender, FocusEventArgs e)
        {
            // Focus moves from the text entry to the picker, so the date is chosen only through
            // the picker.
            entryStartDate.Unfocus();
            dpStartDate.Focus();
        }

        private void startDateSelected(object sender, DateChangedEventArgs e)
        {
            // The filter is set before the fetch runs, so the command sees the new start date.
            ViewModel.Filter.StartDate = e.NewDate;
            ViewModel.FetchAssignmentsCommand.Execute(null);
        }

        private void eText_OnFocused(object sender, FocusEventArgs e)
        {
            entryEndDate.Unfocus();
            dpEndDate.Focus();
        }

        private void eDate_OnDateSelected(object sender, DateChangedEventArgs e)
        {
            // Same order as for the start date: update the end date, then fetch again.
            ViewModel.Filter.EndDate = e.NewDate;
            ViewModel.FetchAssignmentsCommand.Execute(null);
        }
    }
}
