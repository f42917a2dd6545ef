/*
 * Handler contract that receives a print client, a string configuration map, a type, a request id
 * and a message.
 */
using Com.Ralnolor.PrintOrder;
using System.Collections.Generic;

namespace Com.Ralnolor.PrintOrder
{
    public interface CommandProcess
    {
        void Exec(PrintClient printClient, IDictionary<string, string> config, string type, string requestId, string message);
    }
}
