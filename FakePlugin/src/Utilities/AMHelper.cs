/*
 * Static queries that sort a database's platforms into dummy and real by the boolean "IsDummy"
 * external property. A platform is dummy only when it has the property and the property is true;
 * every other platform is real. Each method generates the database's external properties, disposes
 * them when it returns, and walks the platforms by index.
 */
using FakePlugin.AM;

namespace FakePlugin.Utilities
{
	public class AMHelper
    {
	    /// <summary>
	    /// Returns the lowest-index real platform, or false with a null result when every platform
	    /// is dummy or there are none.
	    /// </summary>
	    public static bool TryGetFirstNotDummyPlatform(Database db, out Platform outPlatform)
	    {
		    using var databaseExternalProperty = db.GenerateExternalProperties();
			var size = db.GetNumPlatforms();
			for (int i = 0; i < size; i++)
			{
				var platform = db.GetPlatform(i);
				var platformExternalProperty = databaseExternalProperty.GetProperties(platform);
				if (!platformExternalProperty.HasProperty("IsDummy") ||
				    !platformExternalProperty.GetProperty("IsDummy"))
				{
					outPlatform = platform;
					return true;
				}
			}

			outPlatform = null;
			return false;
		}
		
		/// <summary>
		/// Returns false at the first real platform. A database with no platforms returns true.
		/// </summary>
		public static bool OnlyDummyPlatform(Database db)
	    {
		    using var databaseExternalProperty = db.GenerateExternalProperties();
			var size = db.GetNumPlatforms();
			for (int i = 0; i < size; i++)
			{
				var platform = db.GetPlatform(i);
				var platformExternalProperty = databaseExternalProperty.GetProperties(platform);
				if (!platformExternalProperty.HasProperty("IsDummy") ||
					!platformExternalProperty.GetProperty("IsDummy"))
					return false;
			}
			
			return true;
		}

	    /// <summary>
	    /// Real and dummy counts always add up to GetNumPlatforms; for example, 3 platforms with
	    /// one flagged give 2 real and 1 dummy.
	    /// </summary>
	    public static int GetRealPlatformsNumber(Database db)
	    {
		    int realPlatformsNumber = 0;
			using var databaseExternalProperty = db.GenerateExternalProperties();
			var size = db.GetNumPlatforms();
			for (int i = 0; i < size; i++)
		    {
			    var platform = db.GetPlatform(i);
			    var platformExternalProperty = databaseExternalProperty.GetProperties(platform);
			    if (platformExternalProperty.HasProperty("IsDummy") &&
				    platformExternalProperty.GetProperty("IsDummy"))
			    {
				    continue;
			    }
			    else
			    {
				    realPlatformsNumber++;
			    }
		    }
		    return realPlatformsNumber;
	    }
	    
	    public static int GetDummyPlatformsNumber(Database db)
	    {
		    int dummyPlatformsNumber = 0;
		    using var databaseExternalProperty = db.GenerateExternalProperties();
		    var size = db.GetNumPlatforms();
		    for (int i = 0; i < size; i++)
		    {
			    var platform = db.GetPlatform(i);
			    var platformExternalProperty = databaseExternalProperty.GetProperties(platform);
			    if (platformExternalProperty.HasProperty("IsDummy") &&
			        platformExternalProperty.GetProperty("IsDummy"))
			    {
				    dummyPlatformsNumber++;
			    }
		    }
		    return dummyPlatformsNumber;
	    }
    }
}
