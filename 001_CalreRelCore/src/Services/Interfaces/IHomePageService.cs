/*
 * Fetches home page items asynchronously as an MvxObservableCollection that views can bind to
 * directly.
 */
using System.Threading.Tasks;
using CalreRel.Core.Models.HomePage;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IHomePageService
    {
        Task<MvxObservableCollection<HomePageItem>> GetHomePageItems();
    }
}
