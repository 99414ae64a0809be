/*
 * Lists all activation codes, registers one from a model, and deletes one by an integer key,
 * reporting outcomes as ResultStatus.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.ActivationCode;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IActivationCodeService
    {
        Task<List<ActivationCodeModel>> GetAll();
        Task<ResultStatus> RegisterCode(RegisterActivationCodeModel model);
        Task<ResultStatus> Delete(int guid);
    }
}
