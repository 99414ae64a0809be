/*
 * Resolves a QR code string to a QrCodeModel and synchronizes app settings asynchronously.
 */
using System.Threading.Tasks;
using CalreRel.Core.Models.Main;


namespace CalreRel.Core.Services.Interfaces
{
    public interface IMainService
    {
        Task<QrCodeModel> GetQrCodeResult(string qrCode);
        Task SyncAppSettings();
    }
}
