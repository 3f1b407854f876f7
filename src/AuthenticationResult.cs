/*
 * Holds four string values from an authentication; none has a default, so each starts null.
 */
namespace WELTERIA.Core
{
    public class AuthenticationResult
    {
        public string AuthenticationId { get; set; }

        public string AuthSessionId { get; set; }

        public string AuthKey { get; set; }

        public string MachineId { get; set; }
    }
}
