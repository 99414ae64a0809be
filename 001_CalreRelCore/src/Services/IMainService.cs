/*
 * Resolves a QR code string into a QrCodeModel asynchronously.
 */
using CalreRel.Core.Models.Main;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public interface IMainService
    {
        Task<QrCodeModel> GetQrCodeResult(string qrCode);
    }
}
