/*
 * Decides failure only from the FailReason header, using NotBlank; the content is never inspected.
 */
using WELTERIA.Core.Text;
using WELTERIA.Core.Text.Json;

namespace WELTERIA.Core
{
    public static class MessageResponseExtension
    {
        public static bool IsFailure(this MessageResponse response)
        {
            return response.Headers.GetFailReason().NotBlank();
        }
    }
}
