/*
 * Selection and highlight helpers for a single Option; both return an already-completed Task, so
 * awaiting them adds no asynchronous work.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Options
{
    public static class OptionExtensions
    {
        /// <summary>
        /// With onlySelect the option is only marked selected: other options in its group keep
        /// their state and no message is sent.
        /// </summary>
        public static Task SelectOption(this Option option, bool onlySelect = false)
        {
            if (onlySelect)
            {
                option.IsSelected = true;
                return Task.CompletedTask;
            }

            if (option.IsSelected)
            {
                option.IsSelected = false;
            }
            else
            {
                // Clearing every option in the group first keeps at most one selected option per
                // group.
                option.OptionGroup.Options.ForEach(c => c.IsSelected = false);
                option.IsSelected = true;
            }

            // Sent only on the toggle path, whether the option was selected or deselected.
            MessagingCenter.Instance.Send(new OptionSelectedMessage(), "optionselected");
            return Task.CompletedTask;
        }

        public static Task ShowCorrect(this Option option)
        {
            option.BackgroundColor = Color.Green;
            return Task.CompletedTask;
        }
    }
}
