/*
 * Contract for types exposing a parameterless, result-less Init step.
 */
namespace Com.Ralnolor.PrintOrder
{
    public interface Init
    {
        void Init();
    }
}
