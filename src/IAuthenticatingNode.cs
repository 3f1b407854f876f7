/*
 * Contract for a node that is told the outcome of authentication, asynchronously.
 */
using System.Threading.Tasks;

namespace WELTERIA.Core
{
	public interface IAuthenticatingNode
	{
		Task NotifyAuthResultAsync(AuthenticationResult result);
	}
}
