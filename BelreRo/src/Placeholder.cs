/*
 * Defines an empty public class in the BelreRo namespace with no members.
 */
namespace BelreRo
{
    public class Placeholder
    {
    }
}
