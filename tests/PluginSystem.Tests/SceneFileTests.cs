/*
 * Loads the scene file copied next to the test assembly into a Database, checks its part and
 * assembly counts and one part name, then saves it to a temporary file and requires the saved text
 * to match the original exactly.
 */
using System;
using System.IO;
using FakePlugin.AM;
using Xunit;

namespace PluginSystem.Tests
{
    public class SceneFileTests
    {
        [Fact]
        public void TheHostApplicationsSceneIsLoadedAndSavedUnchanged()
        {
            var scene = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scene.matamx");
            var copy = Path.GetTempFileName();
            // The using block disposes the database before the two files are compared.
            using (var database = new Database())
            {
                database.LoadFile(scene);
                Assert.Equal(3, database.GetNumUniqueParts());
                Assert.Equal(2, database.GetNumAssemblies());
                Assert.Equal("Bracket", database.GetPlatform(0).GetPart(1).Name);
                database.SaveFile(copy);
            }

            Assert.Equal(File.ReadAllText(scene), File.ReadAllText(copy));
            File.Delete(copy);
        }
    }
}
