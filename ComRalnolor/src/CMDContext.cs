namespace Com.Ralnolor
{
    /// <summary>
    /// What a Cmd of PrintOrder or of TorlaRa runs against. No command reads anything from it yet.
    /// </summary>
    public class CMDContext
    {
    }
}
