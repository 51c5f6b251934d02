/*
 * A parent name in one locale, tied by a non-nullable ParentID to its Parent.
 */
namespace Alchemy.Player.Domain
{
    public class TranslatedParents
    {
        public long Id { get; set; }
        public long ParentID { get; set; }
        public string Locale { get; set; }
        public string Name { get; set; }

        public virtual Parent Parent { get; set; }
    }
}
