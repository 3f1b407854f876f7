/*
 * A reply: headers that start empty, plus JSON content; failure is marked in the headers.
 */
using WELTERIA.Core.Text.Json;

namespace WELTERIA.Core
{
    public class MessageResponse
    {
        public MessageHeaders Headers { get; set; } = new MessageHeaders();

        public IJsonValue Content { get; set; }
    }
}
