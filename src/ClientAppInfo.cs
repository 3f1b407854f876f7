/*
 * Describes one client application by id, name, type list and JSON state; AppTypes starts as an
 * empty list.
 */
using System.Collections.Generic;
using WELTERIA.Core.Text.Json;

namespace WELTERIA.Core
{
    public class ClientAppInfo
    {
        public string AppId { get; set; }

        public string AppName { get; set; }

        public List<string> AppTypes { get; set; } = new List<string>();

        public IJsonValue AppState { get; set; }
    }
}
