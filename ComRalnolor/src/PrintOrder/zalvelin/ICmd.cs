namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// A console command dispatched by name. A positive Exec result keeps the loop running.
    /// </summary>
    public interface ICmd {
        /// <summary>
        /// 返回值大于0 继续执行
        /// </summary>
        int Exec(ExecContext ctx);
        /// <summary>
        /// Usage text for the command; takes the same context Exec receives.
        /// </summary>
        string Help(ExecContext ctx);
        /// <summary>
        /// 支持简写 [a|add]
        /// </summary>
        string[] GetName();
    }
}
