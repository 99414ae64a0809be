/*
 * Loads home page items as an MvvmCross observable collection and shortens strings to a given
 * maximum length.
 */
using CalreRel.Core.Models.HomePage;
using MvvmCross.ViewModels;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public interface IHomePageService
    {
        Task<MvxObservableCollection<HomePageItem>> GetHomePageItems();

        string GetShortString(string str, int maxLength);
    }
}
