/*
 * Lets an object add its sub-contexts into a given FieldContexts collection.
 */
namespace Utility.DataSystem
{
    public interface ISubContextsOwner
    {
        void GetSubContexts(FieldContexts contexts);
    }
}
