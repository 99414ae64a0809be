// Stand-in for MvvmCross.Forms (not served by any registry here): the presentation attributes the
// app's pages carry; the presenter (MvxFormsPagePresenter) shows each page as its attribute says.
using System;

namespace MvvmCross.Forms.Presenters.Attributes
{
    public enum MasterDetailPosition
    {
        Root,
        Master,
        Detail,
    }

    public abstract class MvxBasePresentationAttribute : Attribute
    {
        /// <summary>Show the page inside a navigation page (with its own back stack).</summary>
        public bool WrapInNavigationPage { get; set; } = true;

        /// <summary>Drop what was shown before instead of stacking on it.</summary>
        public bool NoHistory { get; set; }
    }

    /// <summary>Pushed on the current navigation page (the detail's, when a master/detail is shown).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxContentPagePresentationAttribute : MvxBasePresentationAttribute
    {
    }

    /// <summary>Pushed as a modal page (not wrapped unless WrapInNavigationPage is set).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxModalPresentationAttribute : MvxBasePresentationAttribute
    {
        public MvxModalPresentationAttribute()
        {
            WrapInNavigationPage = false;
        }
    }

    /// <summary>Root: becomes the application's main page; Master/Detail: placed in the shown master/detail page.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxMasterDetailPagePresentationAttribute : MvxBasePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail)
        {
            Position = position;
        }

        public MasterDetailPosition Position { get; set; }

        public string Icon { get; set; }
    }
}
