/*
 * Contract for a node that receives a message request tagged with an invocation id.
 */
using System.Threading.Tasks;

namespace WELTERIA.Core
{
	public interface IClientNode
	{
		Task MessageSendAsync(string invocationId, MessageRequest request);
	}
}
