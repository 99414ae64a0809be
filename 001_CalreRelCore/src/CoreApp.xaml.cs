/*
 * Starts the Xamarin.Forms app: the constructor loads the markup, and OnStart runs a startup task
 * that initializes analytics and then updates the app colors.
 */
using FFImageLoading.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalreRel.Core
{
    public partial class CoreApp
    {
        public List<CachedImage> ImageMemory { get; set; } = new List<CachedImage>();

        public CoreApp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Because OnStart is an async void override, exceptions thrown by StartTask reach no
        /// awaiting caller.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();
            await StartTask();
        }

        private async Task StartTask()
        {
            AnalyticsCore.Initialize("");
            AppColors.UpdateColors();
        }
    }
}
