/*
 * Declares a named field event listener that reports its interest through an out flag.
 */
namespace Utility.DataSystem
{
    public interface IFieldEventListener
    {
        string Name { get; }
        void OnEvent(IDataFieldContext context, FieldEvent e, out bool interested);
    }
}
