/*
 * Uploads an image together with a QR code string to the server's sheet-template reader. The
 * request URL also carries a 267:297 rectangle sized to fit 80 percent of the current main page,
 * plus the page dimensions. The image is posted as a multipart file part, and the response body is
 * returned as text.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using CalreRel.Core.Models;

namespace CalreRel.Core.Helpers
{
    public static class ShapeDetector
    {
        public static OmrResult DetectSquare(byte[] buffer)
        {
            var bitmapData = new MemoryStream(buffer);

            var result = new OmrResult { IsDetected = false };

            return result;
        }

        public static async Task<string> UploadBitmapAsync(byte[] bitmapData, string qrCodeString)
        {
            var pageWidth = Xamarin.Forms.Application.Current.MainPage.Width;
            var pageHeight = Xamarin.Forms.Application.Current.MainPage.Height;

            // Picks the scale that keeps a 267:297 shape inside 80 percent of both page
            // dimensions; for a 400x800 page, min(320/267, 640/297) is about 1.1985, giving width
            // 320 and height about 356.
            var coef = Math.Min(pageWidth * 0.8 / 267.0, pageHeight * 0.8 / 297.0);
            var widht = coef * 267.0;
            var height = coef * 297.0;

            var baseUrl = Constants.BaseUrl + "/test/ReadSheetTemplate";

            // A null QR code string is sent as an empty value.
            var urlToUpload = $"{baseUrl}?qrCodeString={Uri.EscapeDataString(qrCodeString ?? string.Empty)}&width={widht}&height={height}&coef={coef}&screenwidth={pageWidth}&screenheight={pageHeight}";

            // Replaces every comma in the URL with a period, so doubles formatted with a culture
            // that uses a decimal comma appear with periods.
            urlToUpload = urlToUpload.Replace(",", ".");

            var fileContent = new ByteArrayContent(bitmapData);
            fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/octet-stream");
            fileContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data")
            {
                Name = "file",
                FileName = "my_uploaded_image.jpg"
            };

            var multipartContent = new MultipartFormDataContent($"----------{Guid.NewGuid():N}")
            {
                fileContent
            };

            var httpClient = new System.Net.Http.HttpClient();

            System.Net.Http.HttpResponseMessage result = await httpClient.PostAsync(urlToUpload, multipartContent);
            // Any non-success status yields null rather than an exception, so callers must check
            // for null.
            if (!result.IsSuccessStatusCode)
            {
                return null;
            }

            var resultContent = await result.Content.ReadAsStringAsync();

            return resultContent;
        }
    }
}
