/*
 * Code-behind for a modally presented MvvmCross page bound to OptikFormViewModel; it builds its
 * XAML layout when constructed and does no work when shown.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.ViewModels.User;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxModalPresentation(NoHistory =false)]
    public partial class OptikFormPage : MvxContentPage<OptikFormViewModel>
    {
        public OptikFormPage()
        {
            // Builds the controls declared in this partial class's XAML, so it must run before any
            // of them are used.
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Awaiting an already completed task finishes at once.
            await Task.CompletedTask;
        }
    }
}
