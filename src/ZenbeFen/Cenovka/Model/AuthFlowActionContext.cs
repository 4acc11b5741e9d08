/*
 * Holds the CsfrToken string for an authentication flow action.
 */
namespace Cenovka.Model
{
    public class AuthFlowActionContext
    {
        public string CsfrToken { get; set; }
    }
}
