/*
 * Fetches book solution content and the lesson, class, category and education-year lists used as
 * selection options.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Solution;

namespace CalreRel.Core.Services
{
    public interface IBookService
    {
        /// <summary>
        /// Returns solution content for one book as a plain List, unlike the observable collections
        /// of the other lookups.
        /// </summary>
        Task<List<SolutionContentModel>> GetSolutionBookContentAsync(int bookId);
        Task<ObservableCollection<SelectListItem>> GetLessons();
        Task<ObservableCollection<SelectListItem>> GetClasses();
        Task<ObservableCollection<SelectListItem>> GetCategories();
        Task<ObservableCollection<SelectListItem>> GetEducationYears();
    }
}
