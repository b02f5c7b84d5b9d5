/*
 * Sets up Entity Framework 6 to work with System.Data.SQLite. SqLiteConfiguration registers the
 * ADO.NET and EF6 provider factories, plus the provider services, under the System.Data.SQLite
 * names. It also installs a resolver that maps SQLiteConnection instances to SQLiteFactory and
 * passes any other connection to DbProviderFactories.
 */
using System.Data.Entity;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace AutomationModule.ContextHelp.VersionedDb
{
    /// <summary>
    /// Gives the factory of a SQLite connection, which its .NET Standard build does not tell.
    /// </summary>
    internal class SqLiteProviderFactoryResolver : System.Data.Entity.Infrastructure.IDbProviderFactoryResolver
    {
        public System.Data.Common.DbProviderFactory ResolveProviderFactory(System.Data.Common.DbConnection connection)
        {
            return connection is SQLiteConnection ? SQLiteFactory.Instance : System.Data.Common.DbProviderFactories.GetFactory(connection);
        }
    }

    public class SqLiteConfiguration : DbConfiguration
    {
        public SqLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactoryResolver(new SqLiteProviderFactoryResolver());
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // The provider services come from the EF6 factory but are registered under the plain
            // System.Data.SQLite name.
            SetProviderServices("System.Data.SQLite", (System.Data.Entity.Core.Common.DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(System.Data.Entity.Core.Common.DbProviderServices)));
        }
    }
}
