/*
 * Loads the input database, removes component 0 from every assembly and saves the result to the
 * output file. BeginProcess queues this work as a delegate, which runs it on a dedicated STA
 * thread and waits for that thread to finish. EndProcess recovers the delegate from the async
 * result and finishes the call.
 */
namespace FakePlugin.Processors
{
    using System;
    using AM=FakePlugin.AM;
    using Nordeno.PluginSystem.Plugin;
    using System.Windows;
    using FakePlugin.Utilities;

    public sealed class MainOperation : IProcessor 
    {
        public static readonly Guid ProcessorId = new Guid("75A5B4E3-E15E-4F49-AA57-EA56B3FCE2D1");

        IAsyncResult IProcessor.BeginProcess(IProcessContext processContext, AsyncCallback asyncCallback, object asyncState)
        {
            Action mainAction = () =>
            {
                // Captured by the thread lambda so that a failure on the STA thread can be
                // rethrown after Join.
                Exception error = null;
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        Tuple<string, string> files = OperationContext.GetInOutFiles(processContext);

                        AM.Database database = new AM.Database();
                        database.LoadFile(files.Item1);
                        int numAssemblies = database.GetNumAssemblies();
                        for (int i = 0; i < numAssemblies; ++i)
                        {
                            AM.Assembly assembly = database.GetAssembly(i);
                            assembly.RemoveComponent(0);
                        }
                        database.SaveFile(files.Item2);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        error = ex;
                    }
                });
                // The apartment state has to be set before Start.
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                thread.Join();                
                if (error != null)
                    throw error;
            };

            return mainAction.BeginInvoke(asyncCallback, asyncState);
        }

        void IProcessor.EndProcess(IAsyncResult asyncResult)
        {
            // The cast only succeeds for the IAsyncResult that BeginProcess returned. EndInvoke
            // blocks until the work is done and rethrows any captured error.
            Action mainAction = (Action)((System.Runtime.Remoting.Messaging.AsyncResult)asyncResult).AsyncDelegate;
            mainAction.EndInvoke(asyncResult);
        }
    }
}
