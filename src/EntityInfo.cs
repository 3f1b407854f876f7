/*
 * Pairs an entity's id with its name, both starting null.
 */
namespace WELTERIA.Core
{
    public class EntityInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
