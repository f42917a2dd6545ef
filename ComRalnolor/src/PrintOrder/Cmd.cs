/*
 * Named command contract: Info describes it and Exec runs it, both against a CMDContext.
 */
namespace Com.Ralnolor.PrintOrder
{
    public interface Cmd
    {
        string GetCMDName();
        string Info(CMDContext context);
        void Exec(CMDContext context);
    }
}
