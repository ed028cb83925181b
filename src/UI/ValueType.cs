/*
 * Value kinds with String explicitly zero, so Int is 1 and Float 2.
 */
namespace UI
{
    public enum ValueType
    {
        String = 0,
        Int,
        Float
    }
}
