/*
 * Asynchronous calls a client node makes on the hub: register; extend the timeout, open a
 * streaming session or respond for an invocation id; send a request and await its response; and
 * ping with a timestamp.
 */
using System;
using System.Threading.Tasks;

namespace WELTERIA.Core
{
	public interface IMessageHub
	{
		Task ClientNodeRegisterAsync(ClientNodeInfo clientNodeInfo);

		Task<string> ClientNodeExtendMessageTimeoutAsync(string invocationId);

		Task<string> ClientNodeCreateStreamingSessionAsync(string invocationId);

		Task<string> ClientNodeResponseAsync(string invocationId, MessageResponse response);

		Task<MessageResponse> ClientNodeSendMessageAsync(MessageRequest request);

		Task<DateTime> ClientNodePingAsync(DateTime timestamp);
	}
}
