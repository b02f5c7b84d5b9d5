/*
 * Checks that the host round-trips a database in the AMX format. QueryInput commits a "QueryInput"
 * descriptor so the host writes its current database into a new temp directory, and
 * VerifyQueryInputResult loads the one file found there and compares it with an expected database.
 * QueryApplyOutput commits an "ApplyOutput" descriptor pointing at a directory, and
 * VerifyApplyOutputResult checks that "AppliedOutput" exists and then reruns the query-and-compare
 * pair against the changed database. The comparison helpers never throw: they log through Trace
 * and clear the shared _success flag, which each Verify method resets first and tests at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FakePlugin.AM;
using FakePlugin.Utilities;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Plugin;

namespace FakePlugin.FormatVerificators
{
	/// <summary>
	/// DatabaseType needs a public parameterless constructor because VerifyQueryInputResult builds
	/// the loaded database with Activator.CreateInstance.
	/// </summary>
	public class AmxFormatVerificator<DatabaseType> : IFormatVerificator<DatabaseType>
		where DatabaseType : Database, new()
	{
		TempDirectory tempDirectory = null;
		bool _success = true;

		void CheckOneNotDummyOrOnlyPlatform(DatabaseType initialDatabase, DatabaseType actualDatabase)
		{
			// Enforces one platform layout on both databases: either real platforms with no dummy
			// platform, or no real platform and exactly one dummy. For example, expected with 2
			// real and 1 dummy fails both the "unnececary dummy platform" check and the "real
			// platforms number" check, logging two lines.
			var actualRealPlatformsNumber = AMHelper.GetRealPlatformsNumber(actualDatabase);
			var actualDummyPlatformsNumber = AMHelper.GetDummyPlatformsNumber(actualDatabase);
			var expectedRealPlatformsNumber = AMHelper.GetRealPlatformsNumber(initialDatabase);
			var expectedDummyPlatformsNumber = AMHelper.GetDummyPlatformsNumber(initialDatabase);

			// When either side has no real platform, each side must hold exactly one dummy
			// platform; the actual side is tested first, and the first miss returns before the
			// later checks.
			if (expectedRealPlatformsNumber == 0 || actualRealPlatformsNumber == 0)
			{
				if (actualDummyPlatformsNumber != 1)
				{
					_success = false;
					Trace.WriteLine("       There is no platforms in actual file.");
					return;
				}

				if (expectedDummyPlatformsNumber != 1)
				{
					_success = false;
					Trace.WriteLine("       There is no platforms in expected file.");
					return;
				}
			}

			if (expectedDummyPlatformsNumber != 0 &&
				expectedRealPlatformsNumber != 0)
			{
				_success = false;
				Trace.WriteLine(
					string.Format("     Expected. Generated unnececary dummy platform. Number: {0}",
					expectedDummyPlatformsNumber));
			}

			if (actualDummyPlatformsNumber != 0 &&
				actualRealPlatformsNumber != 0)
			{
				_success = false;
				Trace.WriteLine(
					string.Format("     Actual. Generated unnececary dummy platform. Number: {0}",
						actualDummyPlatformsNumber));
			}

			// Applies only with more than one real platform; the case of one real platform plus a
			// dummy is already caught by the earlier check.
			if (expectedRealPlatformsNumber > 1 && 
			    expectedDummyPlatformsNumber != 0)
			{
				_success = false;
				Trace.WriteLine(
					string.Format("     Expected real platforms number is {0}",
						expectedRealPlatformsNumber));
			}

			if (actualRealPlatformsNumber > 1 &&
			    actualDummyPlatformsNumber != 0)
			{
				_success = false;
				Trace.WriteLine(
					string.Format("     Actual real platforms number is {0}", actualRealPlatformsNumber));
			}
		}

		void ComparePlatforms(DatabaseType initialDatabase, DatabaseType actualDatabase)
		{
			// Empty platform lists on either side fail at once. Otherwise the layout check runs,
			// which only logs and flags and does not stop the comparison, before a platform is
			// picked from each side.
			var actualPlatformsNumber = actualDatabase.GetNumPlatforms();
			var expectedPlatformsNumber = initialDatabase.GetNumPlatforms();
			if (expectedPlatformsNumber == 0)
			{
				_success = false;
				Trace.WriteLine("       Expected platforms are empty");
				return;
			}

			if (actualPlatformsNumber == 0)
			{
				_success = false;
				Trace.WriteLine("       Actual platforms are empty");
				return;
			}

			CheckOneNotDummyOrOnlyPlatform(initialDatabase, actualDatabase);

			Platform expectedPlatform = null;
			Platform actualPlatform = null;
			// If both sides hold only dummy platforms, platform 0 is compared; otherwise the
			// lowest-index real platform on each side is used.
			if (AMHelper.OnlyDummyPlatform(initialDatabase) &&
				AMHelper.OnlyDummyPlatform(actualDatabase))
			{
				expectedPlatform = initialDatabase.GetPlatform(0);
				actualPlatform = actualDatabase.GetPlatform(0);
			}
			else
			{
				if(!AMHelper.TryGetFirstNotDummyPlatform(initialDatabase, out expectedPlatform))
					Trace.WriteLine("       No expected real platform");
				if(!AMHelper.TryGetFirstNotDummyPlatform(actualDatabase, out actualPlatform))
					Trace.WriteLine("       No actual real platform");
			}

			// A side with no usable platform fails the comparison, and its parts are never
			// examined.
			if (expectedPlatform == null || actualPlatform == null)
			{
				_success = false;
				return;
			}

			var expectedParts = new List<string>();
			var actualParts = new List<string>();
			// Differing part counts log both numbers and skip the name comparison.
			if (expectedPlatform.GetNumParts() != actualPlatform.GetNumParts())
			{
				_success = false;
				Trace.WriteLine(string.Format("     Expected parts: {0}", expectedPlatform.GetNumParts()));
				Trace.WriteLine(string.Format("     Actual parts: {0}", actualPlatform.GetNumParts()));
			}
			else
			{
				// Only the expected database is tested here: when it is dummy-only, names come
				// from the database-wide unique-part lists of both sides instead of the chosen
				// platforms' parts.
				if (!AMHelper.OnlyDummyPlatform(initialDatabase))
				{
					for (int i = 0; i < actualPlatform.GetNumParts(); i++)
						actualParts.Add(actualPlatform.GetPart(i).Name);
					
					for (int i = 0; i < expectedPlatform.GetNumParts(); i++)
						expectedParts.Add(expectedPlatform.GetPart(i).Name);
				}
				else
				{
					for (int i = 0; i < actualDatabase.GetNumUniqueParts(); i++)
						actualParts.Add(actualDatabase.GetUniquePart(i).Name);
					
					for (int i = 0; i < initialDatabase.GetNumUniqueParts(); i++)
						expectedParts.Add(initialDatabase.GetUniquePart(i).Name);
				}

				CompareNames(expectedParts, actualParts);
			}
		}

		void CompareNames(List<string> expectedParts, List<string> actualParts)
		{
			// Counts must match, then each expected name must appear somewhere in the actual list.
			// Order is ignored and repeats are not counted: expected [A, A] against actual [A, B]
			// passes.
			if (expectedParts.Count != actualParts.Count)
			{
				_success = false;
				Trace.WriteLine("Expected unique parts: " +  expectedParts.Count + " Actual unique parts: " + actualParts.Count);
			}
			else
			{
				for (int i = 0; i < expectedParts.Count; i++)
				{
					if (!actualParts.Any(p => p == expectedParts[i]))
					{
						Trace.WriteLine("       There is no item in actual with name: " + expectedParts[i]);
						_success = false;
					}
				}
			}
		}

		void CheckParts(List<Part> expectedParts, List<Part> actualParts)
		{
			// Same rule as CompareNames, applied to Part.Name: equal counts, then each expected
			// name must be found somewhere in the actual list.
			if (expectedParts.Count != actualParts.Count)
			{
				_success = false;
				Trace.WriteLine("Expected unique parts: " +  expectedParts.Count + " Actual unique parts: " + actualParts.Count);
			}
			else
			{
				for (int i = 0; i < expectedParts.Count; i++)
				{
					if (!actualParts.Any(p => p.Name == expectedParts[i].Name))
					{
						Trace.WriteLine("       There is no unique part in actual with name: " + expectedParts[i].Name);
						_success = false;
					}
				}
			}
		}

		void CompareUniqueParts(DatabaseType initialDatabase, DatabaseType actualDatabase)
		{
			// Only the counts of unique parts are compared here, not their names.
			var actulaNumUniqueParts = actualDatabase.GetNumUniqueParts();
			var expectedNumUniqueParts = initialDatabase.GetNumUniqueParts();
			if (actulaNumUniqueParts != expectedNumUniqueParts)
			{
				_success = false;
				Trace.WriteLine(
					string.Format("     Number of unique parts is different. Expected {0}; Actual {1}",
						expectedNumUniqueParts, actulaNumUniqueParts));
			}
		}
		
		public Guid FormatGuid { get; private set; } = KnownDataFormats.Amx;
		public string Name { get; private set; } = "MatAmx"; 

		void IFormatVerificator<DatabaseType>.QueryInput(IProcessContext processContext)
		{
			// A new directory is created on each call and stays in the field for
			// VerifyQueryInputResult to read.
			tempDirectory = new TempDirectory();
			PropertiesChangedEventArgs operationPropertyChangedEventArgs = null;
			// The handler stores the first event of any kind, so any property change ends the wait
			// below, not only the reply to this query.
			processContext.PropertiesChanged += delegate(object sender, PropertiesChangedEventArgs e)
			{
				operationPropertyChangedEventArgs = e;
			};

			using (var propertiesUpdater = processContext.UpdateProperties())
			{
				var inputDescriptor = new Nordeno.PluginSystem.PropertyCollection();
				inputDescriptor.Add("Format", FormatGuid);
				inputDescriptor.Add("Storage", KnownStorageTypes.FileSystem);
				inputDescriptor.Add("Directory", tempDirectory.GetPath());

				// Committing the descriptor under "QueryInput" publishes the request to the host;
				// the directory it names is where the returned file is looked for.
				propertiesUpdater.Target["QueryInput"] = inputDescriptor;

				propertiesUpdater.Commit();
			}

			// Waits up to 10 seconds for any properties-changed notification and throws
			// ArgumentException on timeout.
			bool spinResult = SpinWait.SpinUntil(() => operationPropertyChangedEventArgs != null, TimeSpan.FromSeconds(10.0));
			if (!spinResult)
			{
				throw new ArgumentException("No changed properties paths available.");
			}
		}

		void IFormatVerificator<DatabaseType>.VerifyQueryInputResult(IProcessContext processContext, DatabaseType initialDatabase)
		{
			// Reset so that a failure from an earlier run does not carry over.
			_success = true;
			
			using (var processorProperties = processContext.ReadProperties())
			{
				object queriedInput = null;
				// Only the presence of "QueriedInput" is checked; its value is not used.
				processorProperties.Target.TryGetValue("QueriedInput", out queriedInput);
				if (queriedInput == null)
					throw new NullReferenceException("Property:{QueriedInput} is not found.");
			}

			var receivedFiles = Directory.GetFiles(tempDirectory.GetPath());

			// Exactly one file must have arrived; zero files or several throw.
			if (receivedFiles.Length != 1)
				throw new ApplicationException(
					string.Format("Magics does not provide input for: {0}", FormatGuid));
			
			var actualDatabase = Activator.CreateInstance<DatabaseType>();
			actualDatabase.LoadFile(receivedFiles[0]);
			ComparePlatforms(initialDatabase, actualDatabase);
			CompareUniqueParts(initialDatabase, actualDatabase);

			// Both comparisons run before this test, so every difference is logged before the
			// single exception is thrown.
			if (!_success)
				throw new ApplicationException("Comparison not successful" + FormatGuid.ToString());
		}

		void IFormatVerificator<DatabaseType>.QueryApplyOutput(IProcessContext processContext, string changedDatabaseFile)
		{
			PropertiesChangedEventArgs operationPropertyChangedEventArgs = null;
			processContext.PropertiesChanged += delegate(object sender, PropertiesChangedEventArgs e)
			{
				operationPropertyChangedEventArgs = e;
			};

			using (var propertiesUpdater = processContext.UpdateProperties())
			{
				var outputDescriptor = new Nordeno.PluginSystem.PropertyCollection();
				outputDescriptor.Add("Format", FormatGuid);
				outputDescriptor.Add("Storage", KnownStorageTypes.FileSystem);
				// Only the directory part of changedDatabaseFile is sent, not its file name.
				outputDescriptor.Add("Directory", Path.GetDirectoryName(changedDatabaseFile));

				propertiesUpdater.Target["ApplyOutput"] = outputDescriptor;

				propertiesUpdater.Commit();
			}

			bool spinResult = SpinWait.SpinUntil(() => operationPropertyChangedEventArgs != null, TimeSpan.FromSeconds(10.0));
			if (!spinResult)
			{
				throw new ArgumentException("No changed properties paths available.");
			}
		}

		void IFormatVerificator<DatabaseType>.VerifyApplyOutputResult(IProcessContext processContext, DatabaseType expectedDatabase)
		{
			// After "AppliedOutput" is confirmed, the method queries the host's database again and
			// compares it with expectedDatabase, so applied changes must be visible in a fresh
			// query.
			_success = true;
			using (var processorProperties = processContext.ReadProperties())
			{
				object appliedInput = null;
				processorProperties.Target.TryGetValue("AppliedOutput", out appliedInput);
				if (appliedInput == null)
					throw new NullReferenceException(string.Format("Property {{{0}}} is not found", "AppliedOutput"));
			}
			
			((IFormatVerificator<DatabaseType>)this).QueryInput(processContext);
			((IFormatVerificator<DatabaseType>)this).VerifyQueryInputResult(processContext, expectedDatabase);
		}
	}
}
