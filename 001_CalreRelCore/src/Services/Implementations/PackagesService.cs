/*
 * Fetches a package's detail from the server and stores it in a LiteDB cache, returning what
 * Upsert gives back. When the request fails and ConnectionProblem does not ask for a retry, it
 * falls back to the cached copy.
 */
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Packages;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class PackagesService : BaseService, IPackagesService
    {
        private readonly LiteDbService<PackagesApiModel> _db;

        private static readonly string _baseUri = Constants.BaseUrl + "/productpackages/packages";
        public PackagesService()
        {
            this._db = new LiteDbService<PackagesApiModel>();
        }

        public async Task<PackagesApiModel> GetPackageDetail(int packageId)
        {
            try
            {
                if (!this.IsOnline)
                    throw new Exception("İnternet bağlantısı yok");

                var response = await _baseUri
                    .AppendPathSegment("PackageDetail")
                    .SetToken()
                    .SetQueryParams(new { packageId })
                    .GetJsonAsync<PackagesApiModel>();
                // Stamping the requested id lets the fallback below find this cache entry by the
                // same id.
                response.Id = packageId;
                return this._db.Upsert(response);
            }
            catch (Exception ex)
            {
                // Offline calls land here too, through the throw above. A retry repeats the whole
                // call; otherwise the cached copy is returned, and the toast appears only when
                // there is no cached copy.
                if (await this.ConnectionProblem(ex))
                {
                    return await this.GetPackageDetail(packageId);
                }
                else
                {
                    var packageFromCache = _db.All().FirstOrDefault(c => c.Id == packageId);
                    if (packageFromCache != null)
                        return packageFromCache;

                    UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");
                    return null;
                }
            }
        }
    }
}
