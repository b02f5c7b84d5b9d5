/*
 * Contract for favorite script handling: Initialize takes an icon id, two checks report whether
 * execution is required or possible, and Execute runs it.
 */
using AutomationModule.ContextHelp.GeneralModel;
using System;
using System.Threading.Tasks;

namespace AutomationModule.Helper.FavoriteScriptExecution
{
    public interface IFavoriteScriptManager
    {
        void Initialize(Guid iconId);
        bool IsFavoriteScriptExecutionRequired();
        void Execute();
        /// <summary>
        /// The possible-check returns its flag together with the matching ScriptDescription as a
        /// named tuple.
        /// </summary>
        Task<(bool isPossible, ScriptDescription favoriteScriptDescription)> IsFavoriteScriptExecutionPossible();
    }
}
