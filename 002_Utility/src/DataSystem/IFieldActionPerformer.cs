/*
 * Declares a named performer of field actions that reports its interest through an out flag.
 */
namespace Utility.DataSystem
{
    public interface IFieldActionPerformer
    {
        string Name { get; }
        void PerformAction(IDataFieldContext context, FieldAction fieldAction, out bool isInterested);
    }
}
