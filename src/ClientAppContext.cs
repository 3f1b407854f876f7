/*
 * Describes one client app context by id, name, type list and JSON state; the type list starts
 * empty, not null.
 */
using System.Collections.Generic;
using WELTERIA.Core.Text.Json;

namespace WELTERIA.Core
{
    public class ClientAppContext
    {
        public string ContextId { get; set; }

        public string ContextName { get; set; }

        public List<string> ContextTypes { get; set; } = new List<string>();

        public IJsonValue ContextState { get; set; }
    }
}
