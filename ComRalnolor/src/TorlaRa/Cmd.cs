/*
 * Contract for a named, self-describing command executed against a CMDContext.
 */
namespace Com.Ralnolor.TorlaRa
{
    public interface Cmd
    {
        string GetCMDName();

        string Info();

        void Exec(CMDContext context);
    }
}
