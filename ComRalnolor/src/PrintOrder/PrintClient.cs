namespace Com.Ralnolor.PrintOrder
{
    /// <summary>
    /// The client connection a CommandProcess replies through. No process calls a member of it yet.
    /// </summary>
    public class PrintClient
    {
    }
}
