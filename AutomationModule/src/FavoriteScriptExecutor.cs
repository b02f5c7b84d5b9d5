/*
 * Runs a favorite script end to end. ExecuteAsync asks the preparation service for the user's
 * variable values, then RunScript executes the script inside a progress dialog and blocks until
 * the dialog returns. The script runs from the current execution folder against a fixed input path
 * and writes a same-named file in the plugin output directory. While the dialog works, the
 * database's parameter schema is loaded to build a file-or-folder opening action, and a report of
 * the script's result lines is queued to run after the dialog closes. Every RunScript call that
 * reaches its end stamps the script's last run time.
 */
namespace AutomationModule
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using AutomationModule.ContextHelp.GeneralModel;
    using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
    using AutomationModule.Helper;
    using AutomationModule.Helper.ActionManagement;
    using AutomationModule.Helper.CommandExecution;
    using AutomationModule.Helper.Decorators;
    using AutomationModule.Helper.FavoriteScriptExecution;
    using AutomationModule.Helper.SchemaManagement;
    using AutomationModule.Helper.ScriptManagement;
    using AutomationModule.XamlTools;
    using Nordeno.PluginSystem.Plugin;
    using Nordeno.PluginSystem.Plugin.Helper;
    using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

    /// <summary>
    /// The <see cref="FavoriteScriptExecutor"/>
    /// class implementing the <see cref="IFavoriteScriptExecutor"/>.
    /// </summary>
    public class FavoriteScriptExecutor : IFavoriteScriptExecutor
    {
        /// <summary>
        /// Supplies CurrentExecutionFolder for the script path and DataBaseId for the schema lookup
        /// and for the context of error logs.
        /// </summary>
        private readonly ISharedData sharedData;
        private readonly IImportedScriptRepository scriptRepository;
        private readonly IFavoriteScriptManager favoriteScriptManager;
        private readonly IUserNotification userNotification;
        private readonly IScriptPreparation scriptPreparation;
        /// <summary>
        /// Provides the output directory in RunScript and is handed to the file copy operation when
        /// preparation data is invalid.
        /// </summary>
        private readonly IPluginFileManagement automationModuleFileManagement;
        private readonly IPluginLogger logger;
        private readonly ISchemaManagerFactory schemaManagerFactory;
        private readonly IScriptExecutor scriptExecutor;
        private readonly IResultNotification resultNotification;
        private readonly IScriptOutputReporter scriptOutputReporter;
        private readonly IFileAndFolderOpening fileAndFolderOpening;
        /// <summary>
        /// Assigned from the constructor's parameterSchemaRepository argument, so the field name
        /// differs from the parameter name.
        /// </summary>
        private readonly IParameterSchemaRepository schemaRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="FavoriteScriptExecutor"/> class.
        /// </summary>
        /// <param name="sharedData">The shared data.</param>
        /// <param name="scriptRepository">The import repository.</param>
        /// <param name="favoriteScriptManager">The favorite script manager.</param>
        /// <param name="userNotification">The user notification manager.</param>
        /// <param name="scriptPreparation">The favourite script preparation manager.</param>
        /// <param name="automationModuleFileManagement">file management on plugin side</param>
        /// <param name="logger">The logger.</param>
        /// <param name="scriptExecutor">The script executor.</param>
        /// <param name="resultNotification">The result notification service.</param>
        /// <param name="scriptOutputReporter">The output reporter service.</param>
        /// <param name="fileAndFolderOpening">The file and folder opening manager.</param>
        /// <param name="parameterSchemaRepository">The parameter schema repository.</param>
        /// <param name="schemaManagerFactory">The schema manage factory.</param>
        public FavoriteScriptExecutor(
            ISharedData sharedData,
            IImportedScriptRepository scriptRepository,
            IFavoriteScriptManager favoriteScriptManager,
            IUserNotification userNotification,
            IScriptPreparation scriptPreparation,
            IPluginFileManagement automationModuleFileManagement,
            IPluginLogger logger,
            IScriptExecutor scriptExecutor,
            IResultNotification resultNotification,
            IScriptOutputReporter scriptOutputReporter,
            IFileAndFolderOpening fileAndFolderOpening,
            IParameterSchemaRepository parameterSchemaRepository,
            ISchemaManagerFactory schemaManagerFactory)
        {
            // Dependencies are stored as given with no null checks, so a missing one fails only
            // when the method that uses it runs.
            this.sharedData = sharedData;
            this.scriptRepository = scriptRepository;
            this.favoriteScriptManager = favoriteScriptManager;
            this.userNotification = userNotification;
            this.scriptPreparation = scriptPreparation;
            this.automationModuleFileManagement = automationModuleFileManagement;
            this.logger = logger;
            this.scriptExecutor = scriptExecutor;
            this.resultNotification = resultNotification;
            this.scriptOutputReporter = scriptOutputReporter;
            this.fileAndFolderOpening = fileAndFolderOpening;
            this.schemaRepository = parameterSchemaRepository;
            this.schemaManagerFactory = schemaManagerFactory;
        }

        /// <summary>
        /// The execute async.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="lazyProcessContext">The lazy process context.</param>
        /// <param name="scriptDescription">The script description.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task ExecuteAsync(
            Window owner,
            Lazy<IProcessContext> lazyProcessContext,
            ScriptDescription scriptDescription)
        {
            // Logged first, so the log marks each attempt even if preparation fails at once.
            this.logger.Info(Resources.FavoriteScriptExecutorExecuteAsyncBeforeGettingFilePathsAndDefinition);
            try
            {
                this.logger.Info(Resources.FavoriteScriptExecutorExecuteAsyncEnterPreparationFunction);

                // The inner try handles InvalidDataException here and does not rethrow it; any
                // other exception is logged and passed on to the outer catch.
                try
                {
                    // The returned dictionary of entered values goes both to the script executor
                    // and to the builder of the file-or-folder opening action.
                    var variableValues = await this.scriptPreparation.PrepareScript();

                    this.logger.Info(Resources.FavoriteScriptExecutorExecuteAsyncFunctionEnded);

                    // RunScript is synchronous and holds this method until the progress dialog has
                    // closed and the last run is recorded.
                    this.RunScript(variableValues, scriptDescription, owner);
                }
                catch (InvalidDataException exception)
                {
                    // This is when the defaults file, or some other thing required is missing, empty, or invalid.
                    this.logger.Error(Resources.FavoriteScriptExecutorExecuteAsyncInvalidDataException, exception);
                    // The exception's own message comes first, with a resource suffix appended to
                    // it for the user.
                    this.userNotification.ReportError(
                        exception.Message
                        + Resources.FavoriteScriptExecuteAsyncInvalidDataExceptionReport,
                        Resources.FavoriteScriptExecutorExecuteAsyncInvalidDataExceptionReport);
                    // The exception is swallowed after this, so ExecuteAsync completes normally
                    // for invalid data.
                    new FileCopyDecorator().ExecuteOperation(
                        this.automationModuleFileManagement, Constants.InputPath);
                }
                catch (Exception exception)
                {
                    // General exception is logged further on.
                    this.logger.Error(Resources.FavoriteScriptExecutorExecuteAsyncException, exception);
                    // After this rethrow, the outer catch logs the same exception again, this time
                    // with the database id and execution folder.
                    throw;
                }
            }
            catch (Exception exception)
            {
                // The database id and folder are passed as logging arguments, so the outer log
                // shows which data set and location were involved.
                this.logger.Error(
                    Resources.FavoriteScriptExecutorExecuteAsyncExceptionWhileExecutingScript,
                    exception,
                    this.sharedData.DataBaseId,
                    this.sharedData.CurrentExecutionFolder);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// The run script.
        /// </summary>
        /// <param name="enteredVariableValues">The entered variable values.</param>
        /// <param name="scriptDescription">The script description.</param>
        /// <param name="owner">The owner.</param>
        private void RunScript(
            Dictionary<string, object> enteredVariableValues,
            ScriptDescription scriptDescription,
            Window owner)
        {
            this.logger.Info(Resources.FavoriteScriptExecutorRunScriptEnter);
            // This local is captured both by ObserverAction and by the worker lambda, so the
            // observer the dialog passes to ObserverAction is the one given to ExecuteScript, if
            // it arrives before the worker reaches that call.
            IStdObserver observer = null;

            void ObserverAction(IStdObserver obs)
            {
                observer = obs;
            }

            var inputPath = Constants.InputPath;
            var outputFolder = this.automationModuleFileManagement.GetOutputDir();
            var outputFileName = Path.GetFileName(inputPath);
            // The input's file name is reused in the output folder, e.g. input "in/data.xml" with
            // output dir "out" gives "out/data.xml".
            var outputFullPath = Path.Combine(outputFolder, outputFileName);
            this.logger.Info(Resources.FavouriteScriptExecutorRunScriptInputAndOutputPaths + inputPath + Resources.FavouriteScriptExecutorRunScriptAnd + outputFullPath);

            // Path.Combine returns FileName alone if it is a rooted path, which ignores the
            // execution folder.
            var scriptFilePath = Path.Combine(this.sharedData.CurrentExecutionFolder, scriptDescription.FileName);

            // Declared before Start so the worker's catch can read it. That catch uses ?. because
            // the variable is assigned only once Start returns.
            ProgressDialogResult progressDialogResult = null;

            // Starts as an empty delegate so the += in the worker can compose onto it, and the
            // call after the dialog works even when nothing was added.
            Action finalActionOnProgressDialogClosed = () =>
            {
            };

            progressDialogResult = ProgressDialog.Start(
                owner,
                Resources.FavoriteScriptExecutorRunScriptRunningScript,
                (worker, args) =>
                {
                    try
                    {
                        this.logger.Info(Resources.FavoriteScriptExecutorRunScriptInTry);
                        // The worker thread waits on SleepUntilResult, so the dialog stays open
                        // until the script has finished.
                        var executeScript = this.scriptExecutor.ExecuteScript(scriptFilePath, inputPath, outputFullPath, string.Empty, enteredVariableValues, observer, null);
                        executeScript.SleepUntilResult();
                        // The result lines are joined into one string with the comma-and-space
                        // separator resource before they reach the output reporter.
                        var content = string.Join(Resources.FavouriteScriptExecuteCommaAndSpace, executeScript.Result);

                        // The worker delegate is synchronous, so the async calls are blocked on.
                        // GetAwaiter().GetResult() surfaces the original exception rather than an
                        // AggregateException, and the catch below receives it.
                        var schemaToImport =
                            this.schemaRepository.GetParameterSchemaToImport(this.sharedData.DataBaseId.Value).GetAwaiter().GetResult();
                        var schemaFile = this.schemaManagerFactory.CreateFromFileContent(schemaToImport.Content, false)
                            .GetAwaiter().GetResult();
                        // The schema definition is paired with the entered values to decide which
                        // file or folder to open later.
                        var schemaDefinition = schemaFile.GetSchemaDefinition(true);
                        var fileOrFolderOpening = this.fileAndFolderOpening.CreateAction(enteredVariableValues, schemaDefinition);

                        // The report is deferred until after the dialog closes. It is queued only
                        // if every step above succeeded, so a failure leads to the error report
                        // alone.
                        finalActionOnProgressDialogClosed += () =>
                            this.scriptOutputReporter.NotifyUsersBasedOnContent(
                                content,
                                fileOrFolderOpening);
                        this.logger.Info(Resources.FavoriteScriptExecutorTryInRunScript);
                    }
                    catch (Exception exception)
                    {
                        // Errors are reported here and not rethrown, so RunScript still goes on to
                        // the result notification and the last-run update.
                        this.logger.Error(Resources.FavoriteScriptExecutorRunScriptException, exception);
                        this.userNotification.ReportError(
                            Resources.FavoriteScripExecutorRunScriptUserNotificationExecutionError,
                            Resources.FavoriteScriptExecutorRunScriptExceptionReport + progressDialogResult?.Content);
                    }
                },
                new ProgressDialogSettings(
                    true,
                    true,
                    false,
                    Resources.FavouriteScriptExecutorRunScriptExecutionOf,
                    2,
                    scriptDescription.FileName),
                ObserverAction,
                null);

            // The result notification is skipped when the dialog was cancelled or Start returned
            // null.
            if (progressDialogResult != null && progressDialogResult.Cancelled == false)
            {
                // The file may not be produced, in that case it won't open.
                this.resultNotification.NotifyUserAboutResult(outputFullPath, inputPath);
            }

            // This runs even after a cancel, so a worker that had already finished still gets its
            // content report.
            finalActionOnProgressDialogClosed();
            // Stamped with local time and waited on synchronously. It happens after cancellation
            // or worker failure too.
            this.scriptRepository.UpdateLastRun(scriptDescription.Id, DateTime.Now).SleepUntilResult();
            // Logged only when the last-run update has returned, so its absence in the log points
            // to a failure in that update.
            this.logger.Info(Resources.FavoriteScriptExecutorRunScriptExecutionFinished);
        }
    }
}
