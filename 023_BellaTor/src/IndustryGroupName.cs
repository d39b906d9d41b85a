/*
 * Pairs an industry group's short name with its full name as plain fields.
 */
namespace BellaTor
{
    public struct IndustryGroupName
    {
        public string shortName;
        public string name;
    }
}
