/*
 * Carries only the activation code string to be registered.
 */
namespace CalreRel.Core.Models.ActivationCode
{
    public class RegisterActivationCodeModel
    {
        public string Code { get; set; }
    }
}
