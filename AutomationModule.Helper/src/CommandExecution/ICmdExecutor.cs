/*
 * Contract that runs a sequence of commands and streams string results asynchronously;
 * implementers must also be disposable.
 */
using System;
using System.Collections.Generic;

namespace AutomationModule.Helper.CommandExecution
{
    public interface ICmdExecutor : IDisposable
    {
        IAsyncEnumerable<string> ExecuteAsync(IEnumerable<string> commands);
    }
}
