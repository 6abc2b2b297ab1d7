/*
 * Declares a named source that returns a DataValue for a field query and reports its interest.
 */
namespace Utility.DataSystem
{
    public interface IFieldSource
    {
        string Name { get; }
        DataValue GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested);
    }
}
