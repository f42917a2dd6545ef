namespace Com.Ralnolor.PrintOrder.zalvelin
{
    public interface ICmd
    {
        int Exec(ExecContext cxt);

        string Help(ExecContext cxt);

        string[] GetName();
    }
}
