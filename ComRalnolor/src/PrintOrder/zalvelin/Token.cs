namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// One piece of a command line as ShUtil.Split cuts it: plain text, or a special such as "|".
    /// </summary>
    public class Token {
        public string Text { get; set; }
    }
}
