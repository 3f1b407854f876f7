/*
 * Sign-in result: the authentication id and a sign-in link, both starting null.
 */
namespace WELTERIA.Core
{
    public class SigninResponse
    {
        public string AuthenticationId { get; set; }

        public string SigninLink { get; set; }
    }
}
