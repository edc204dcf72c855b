/*
 * Checks how uxAssemblyBase subclasses are created and found through Resources, and how their ids
 * and names are given.
 */
using System.Reflection;
using uxLib.Assemblies;
using UnityEngine;
using Xunit;

namespace uxLib.Tests
{
    public class uxAssemblyTests
    {
        private class GameAssembly : uxAssemblyBase
        {
        }

        [Fact]
        public void AssemblyIsCreatedAndFoundThroughResources()
        {
            // Nothing is stored under InstanceFilename yet, so Instance throws.
            Assert.Throws<UnityException>(() => uxAssemblyBase.Instance);

            uxAssemblyBase asm = uxAssemblyBase.CreateAssembly(typeof(GameAssembly), uxAssemblyTarget.Standalone);
            Assert.IsType<GameAssembly>(asm);
            Assert.Equal(uxAssemblyTarget.Standalone, asm.AssemblyTarget);
            Assert.Equal("Standalone - Player Data", asm.name);
            // The id stays the same between reads and stands in for the name until AssemblyName is
            // set.
            string id = asm.AssemblyId;
            Assert.Equal(id, asm.AssemblyId);
            Assert.Equal(id, asm.GetAssemblyNameOrId());
            asm.AssemblyName = "Game";
            Assert.Equal("Game", asm.GetAssemblyNameOrId());

            Resources.Store(uxAssemblyBase.InstanceFilename, asm);
            Assert.Same(asm, uxAssemblyBase.Instance);
        }

        [Fact]
        public void LoadedAssemblyWithEmptyIdGetsUniqueId()
        {
            // The engine loads an unset serialized string as empty, not null.
            uxAssemblyBase asm = uxAssemblyBase.CreateAssembly(typeof(GameAssembly), uxAssemblyTarget.Standalone);
            // Puts an empty id in the private field, as a loaded asset would have; reading the id
            // must then give a non-empty one, which AssemblyId then returns too.
            typeof(uxAssemblyBase).GetField("_assemblyId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(asm, "");
            string id = asm.GetAssemblyNameOrId();
            Assert.False(string.IsNullOrEmpty(id));
            Assert.Equal(id, asm.AssemblyId);
        }
    }
}
