/*
 * Declares a named context that answers field queries and receives events and actions, each with
 * an _Internal variant; an owner exposes one through Context.
 */
namespace Utility.DataSystem
{
    public interface IDataFieldContext
    {
        string Name { get; }
        DataValue QueryField(FieldQuery fieldQuery);
        DataValue QueryField_Internal(FieldQuery fieldQuery);
        void OnEvent(FieldEvent fieldEvent);
        void OnEvent_Internal(FieldEvent fieldEvent);
        void OnAction(FieldAction fieldAction);
        void OnAction_Internal(FieldAction fieldAction);
    }

    public interface IDataFieldContextOwner
    {
        IDataFieldContext Context { get; }
    }
}
