/*
 * Declares a StatusEffect subclass that adds no members of its own.
 */
namespace SyveVio {
    public class SE_Garnevik : StatusEffect
    {
    }
}
