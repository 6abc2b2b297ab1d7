/*
 * Abstracts a random generator as a single float Sample method.
 */
namespace Utility.Random
{
    public interface IRandomSource
    {
        float Sample();
    }
}
