/*
 * Lists a client node's sub-tenant references and its applications; both lists start empty rather
 * than null.
 */
using System.Collections.Generic;

namespace WELTERIA.Core
{
    public class ClientNodeInfo
    {
        public List<string> SubTenantRefs { get; set; } = new List<string>();

        public List<ClientAppInfo> ApplicationList { get; set; } = new List<ClientAppInfo>();
    }
}
