/*
 * Exposes a display name string through a single read-only property.
 */
namespace Utility.DataSystem
{
    public interface ISettingObjectShowname
    {
        string Showname { get; }
    }
}
