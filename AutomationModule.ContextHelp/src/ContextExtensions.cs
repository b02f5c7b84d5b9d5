/*
 * Runs a raw SQL script inside a transaction on an Entity Framework context and returns the
 * affected row count, committing only after the command has finished.
 */
using System.Data.Entity;
using System.Threading.Tasks;

namespace AutomationModule.ContextHelp
{
    public static class ContextExtensions
    {
        public static async Task<int> RunScriptAsTransaction(this DbContext context, string scriptContent)
        {
            using (var transaction = context.Database.BeginTransaction())
            {
                var result = await context.Database.ExecuteSqlCommandAsync(scriptContent);
                // If the command throws, Commit is never reached and disposing the transaction
                // rolls the work back.
                transaction.Commit();
                return result;
            }
        }
    }
}
