/*
 * Declares an untyped and a typed copy method; the typed Copy hides the untyped one, so
 * implementers supply both.
 */
namespace dalnetix.Core
{
    public interface IDeepCloneable
    {
        object Copy();
    }

    public interface IDeepCloneable<T> : IDeepCloneable
    {
        new T Copy();
    }
}
