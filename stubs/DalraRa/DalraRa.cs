/*
 * Stand-in for the native AM database library DalraRa, which the C++/CLI wrapper FakePlugin.AM
 * calls. It keeps an in-memory model of a scene (unique parts, platforms with their parts and
 * external properties, assemblies with their components) behind "native" pointers, and reads and
 * writes it in a line-based file format of its own (the real MatAMX format is not in the repo):
 *
 *   MatAMX stand-in 1
 *   unique-part <name>
 *   platform
 *   property <name> <true|false>   (of the platform above)
 *   part <name>                    (on the platform above)
 *   assembly
 *   component <name>               (of the assembly above)
 *
 * Each pointer is a block holding a GCHandle of its managed node. The database owns the blocks of
 * its nodes and frees them in Destroy; the caller frees the database's own block with
 * NativeMethods.Delete, as it would a C++ object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace DalraRa
{
    /// <summary>
    /// Each struct pointer handed out is a pointer-sized block holding a GCHandle, allocated the
    /// first time Native is read and reused after that. Casting it between struct types only
    /// relabels the block, which is how GetProperties turns a platform into its properties, and Of
    /// throws InvalidCastException when the node behind the block is of another type. LoadFile adds
    /// to whatever the scene already holds. A property, part or component line that comes before
    /// any platform or assembly line throws from Last.
    /// </summary>
    internal class Node
    {
        private IntPtr _native;

        public readonly List<Node> Owned = new List<Node>();

        public unsafe void* Native
        {
            get
            {
                if (_native == IntPtr.Zero)
                {
                    _native = Marshal.AllocHGlobal(IntPtr.Size);
                    Marshal.WriteIntPtr(_native, GCHandle.ToIntPtr(GCHandle.Alloc(this)));
                }
                return (void*)_native;
            }
        }

        public static unsafe T Of<T>(void* native) where T : Node
        {
            return (T)GCHandle.FromIntPtr(*(IntPtr*)native).Target;
        }

        public void Release(bool freeBlock)
        {
            foreach (var node in Owned)
            {
                node.Release(true);
            }
            if (_native != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(Marshal.ReadIntPtr(_native)).Free();
                if (freeBlock)
                {
                    Marshal.FreeHGlobal(_native);
                }
                _native = IntPtr.Zero;
            }
        }
    }

    internal sealed class PartNode : Node
    {
        public string Name;
    }

    internal sealed class PlatformNode : Node
    {
        public readonly List<PartNode> Parts = new List<PartNode>();
        public readonly Dictionary<string, bool> Properties = new Dictionary<string, bool>();
    }

    internal sealed class AssemblyNode : Node
    {
        public readonly List<string> Components = new List<string>();
    }

    internal sealed class SceneNode : Node
    {
        public readonly List<PartNode> UniqueParts = new List<PartNode>();
        public readonly List<PlatformNode> Platforms = new List<PlatformNode>();
        public readonly List<AssemblyNode> Assemblies = new List<AssemblyNode>();
    }

    public unsafe struct Database
    {
        private const string Header = "MatAMX stand-in 1";

        private IntPtr _handle;

        public static Database* Create()
        {
            return (Database*)new SceneNode().Native;
        }

        public static void Destroy(Database* db)
        {
            Node.Of<SceneNode>(db).Release(false);
        }

        public static void LoadFile(Database* db, string path)
        {
            var scene = Node.Of<SceneNode>(db);
            var lines = File.ReadAllLines(path);
            if (lines.Length == 0 || lines[0] != Header)
            {
                throw new InvalidDataException(String.Format("\"{0}\" is not a scene file.", path));
            }

            foreach (var line in lines.Skip(1).Where(l => l.Length != 0))
            {
                var space = line.IndexOf(' ');
                var keyword = space < 0 ? line : line.Substring(0, space);
                var value = space < 0 ? String.Empty : line.Substring(space + 1);
                switch (keyword)
                {
                    case "unique-part":
                        scene.Owned.Add(Add(scene.UniqueParts, new PartNode { Name = value }));
                        break;
                    case "platform":
                        scene.Owned.Add(Add(scene.Platforms, new PlatformNode()));
                        break;
                    case "property":
                        var parts = value.Split(' ');
                        scene.Platforms.Last().Properties[parts[0]] = Boolean.Parse(parts[1]);
                        break;
                    case "part":
                        scene.Owned.Add(Add(scene.Platforms.Last().Parts, new PartNode { Name = value }));
                        break;
                    case "assembly":
                        scene.Owned.Add(Add(scene.Assemblies, new AssemblyNode()));
                        break;
                    case "component":
                        scene.Assemblies.Last().Components.Add(value);
                        break;
                    default:
                        throw new InvalidDataException(String.Format("Unknown line \"{0}\" in \"{1}\".", line, path));
                }
            }
        }

        private static T Add<T>(List<T> list, T node)
        {
            list.Add(node);
            return node;
        }

        public static void SaveFile(Database* db, string path)
        {
            var scene = Node.Of<SceneNode>(db);
            var lines = new List<string> { Header };
            lines.AddRange(scene.UniqueParts.Select(p => "unique-part " + p.Name));
            foreach (var platform in scene.Platforms)
            {
                lines.Add("platform");
                lines.AddRange(platform.Properties.Select(p => "property " + p.Key + " " + p.Value.ToString().ToLowerInvariant()));
                lines.AddRange(platform.Parts.Select(p => "part " + p.Name));
            }
            foreach (var assembly in scene.Assemblies)
            {
                lines.Add("assembly");
                lines.AddRange(assembly.Components.Select(c => "component " + c));
            }
            File.WriteAllLines(path, lines);
        }

        public static int GetNumAssemblies(Database* db)
        {
            return Node.Of<SceneNode>(db).Assemblies.Count;
        }

        public static int GetNumPlatforms(Database* db)
        {
            return Node.Of<SceneNode>(db).Platforms.Count;
        }

        public static int GetNumUniqueParts(Database* db)
        {
            return Node.Of<SceneNode>(db).UniqueParts.Count;
        }

        public static Assembly* GetAssembly(Database* db, int index)
        {
            return (Assembly*)Node.Of<SceneNode>(db).Assemblies[index].Native;
        }

        public static Platform* GetPlatform(Database* db, int index)
        {
            return (Platform*)Node.Of<SceneNode>(db).Platforms[index].Native;
        }

        public static Part* GetUniquePart(Database* db, int index)
        {
            return (Part*)Node.Of<SceneNode>(db).UniqueParts[index].Native;
        }
    }

    public unsafe struct Assembly
    {
        private IntPtr _handle;

        public static bool RemoveComponent(Assembly* assembly, int index)
        {
            var components = Node.Of<AssemblyNode>(assembly).Components;
            if (index < 0 || index >= components.Count)
            {
                return false;
            }
            components.RemoveAt(index);
            return true;
        }
    }

    public unsafe struct Platform
    {
        private IntPtr _handle;

        public static int GetNumParts(Platform* platform)
        {
            return Node.Of<PlatformNode>(platform).Parts.Count;
        }

        public static Part* GetPart(Platform* platform, int index)
        {
            return (Part*)Node.Of<PlatformNode>(platform).Parts[index].Native;
        }
    }

    public unsafe struct Part
    {
        private IntPtr _handle;

        public static string GetName(Part* part)
        {
            return Node.Of<PartNode>(part).Name;
        }

        public static void SetName(Part* part, string name)
        {
            Node.Of<PartNode>(part).Name = name;
        }
    }

    /// <summary>
    /// The external properties of a database's objects; a platform's are kept with the platform.
    /// </summary>
    public unsafe struct DatabaseExternalProperties
    {
        private IntPtr _handle;

        public static DatabaseExternalProperties* Create(Database* db)
        {
            return (DatabaseExternalProperties*)new Node().Native;
        }

        public static void Destroy(DatabaseExternalProperties* properties)
        {
            Node.Of<Node>(properties).Release(false);
        }

        public static PlatformExternalProperties* GetProperties(DatabaseExternalProperties* properties, Platform* platform)
        {
            return (PlatformExternalProperties*)platform;
        }
    }

    public unsafe struct PlatformExternalProperties
    {
        private IntPtr _handle;

        public static bool HasProperty(PlatformExternalProperties* properties, string name)
        {
            return Node.Of<PlatformNode>(properties).Properties.ContainsKey(name);
        }

        public static bool GetProperty(PlatformExternalProperties* properties, string name)
        {
            return Node.Of<PlatformNode>(properties).Properties[name];
        }
    }
}

/// <summary>
/// Frees the memory of a native object, as C++'s sized operator delete.
/// </summary>
public static unsafe class NativeMethods
{
    public static void Delete(void* native, ulong size)
    {
        Marshal.FreeHGlobal((IntPtr)native);
    }
}
