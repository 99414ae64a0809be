/*
 * Moves a book's selection to a given page and sets its previous and next pages to that page's
 * neighbours, clamped at the list ends; the plain-book overload also highlights the selected page.
 * A null page leaves the book unchanged.
 */
using CalreRel.Core.Models.SmartBook;
using System;
using System.Threading.Tasks;

namespace CalreRel.Core.Models.Books
{
    public static class BookExtensions
    {
        public static async Task SelectImage(this BookModel book, PageModel selectedImage)
        {
            if (selectedImage is null)
            {
                return;
            }

            book.CurrentPage = selectedImage;
            // Matches by PageId: the matching page gets the accent colour and all others turn
            // transparent.
            book.BookPages.ForEach(c => c.BgColor = c.PageId == selectedImage.PageId ? AppColors.AccentColor : Xamarin.Forms.Color.Transparent);

            var currentImageIndex = book.BookPages.IndexOf(book.CurrentPage);

            // Clamped at the ends: with 5 pages, index 0 gives previous 0 and index 4 gives next
            // 4, the page itself.
            var previousIndex = currentImageIndex > 0 ? currentImageIndex - 1 : 0;
            var nextIndex = currentImageIndex == book.BookPages.Count - 1 ? book.BookPages.Count - 1 : currentImageIndex + 1;

            book.PreviousPage = book.BookPages[previousIndex];
            book.NextPage = book.BookPages[nextIndex];

            // The task is already complete, so the method finishes synchronously.
            await Task.FromResult(0);
        }


        public static async Task SelectImage(this SmartBookModel book, PageModel selectedImage)
        {
            if (selectedImage is null)
            {
                return;
            }

            book.CurrentPage = selectedImage;

            var currentImageIndex = book.BookPages.IndexOf(book.CurrentPage);

            var previousIndex = currentImageIndex > 0 ? currentImageIndex - 1 : 0;
            var nextIndex = currentImageIndex == book.BookPages.Count - 1 ? book.BookPages.Count - 1 : currentImageIndex + 1;

            book.PreviousPage = book.BookPages[previousIndex];
            book.NextPage = book.BookPages[nextIndex];

            await Task.FromResult(0);
        }
    }
}
