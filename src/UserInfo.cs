/*
 * A user's id, name, email, contact number and entity list; the entity list starts empty, not
 * null.
 */
using System.Collections.Generic;

namespace WELTERIA.Core
{
    public class UserInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string ContactNumber { get; set; }

        public List<EntityInfo> EntityList { get; set; } = new List<EntityInfo>();
    }
}
