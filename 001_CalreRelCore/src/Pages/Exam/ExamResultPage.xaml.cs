/*
 * Shows exam results as a tabbed page bound to ExamResultViewModel, and drops the details tab when
 * the view model reports no detail.
 */
using System.Collections.Generic;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using CalreRel.Core.ViewModels.Exam;
using Microcharts;
using SkiaSharp;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Exam
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
    {
        private bool _firstTime;


        public ExamResultPage()
        {
            _firstTime = true;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The details tab is removed only while _firstTime is true, before base.OnAppearing
            // runs; ViewModel must already be set, since it is dereferenced here.
            if (_firstTime && !this.ViewModel.HasDetail)
                this.Children.Remove(detailsTab);
            base.OnAppearing();
        }
    }
}
