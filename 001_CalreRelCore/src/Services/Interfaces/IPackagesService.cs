/*
 * Fetches one package's details by integer id as a PackagesApiModel.
 */
using System.Threading.Tasks;

using CalreRel.Core.Models.Packages;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IPackagesService
    {
        Task<PackagesApiModel> GetPackageDetail(int packageId);
    }
}
