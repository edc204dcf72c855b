/*
 * Checks how AppConfig reads package entries from JSON, where svc, name, lv and rv map to
 * ServiceName, PackageName, LocalVersion and RemoteVersion. It also checks how AppConfig selects
 * packages and round-trips node data.
 */
using uxLib.AppConfigurator;
using Xunit;

namespace uxLib.Tests {
    public class AppConfigTests {
        /// <summary>
        /// p1 is behind (lv 1 &lt; rv 2) and p2 is current (3 = 3); p3 has no lv, so it reads as 0
        /// and is behind rv 1.
        /// </summary>
        private const string Json = "{\"packages\":[{\"svc\":\"a\",\"name\":\"p1\",\"lv\":1,\"rv\":2},"
            + "{\"svc\":\"b\",\"name\":\"p2\",\"lv\":3,\"rv\":3},{\"svc\":\"a\",\"name\":\"p3\",\"rv\":1}]}";

        [Fact]
        public void PackagesAreReadFromJson() {
            AppConfigPackages packages = new AppConfig(Json).Packages;
            Assert.Equal(3, packages.Count);
            AppConfigPackage p1 = packages[0];
            Assert.Equal("a", p1.ServiceName);
            Assert.Equal("p1", p1.PackageName);
            Assert.Equal(1, p1.LocalVersion);
            Assert.Equal(2, p1.RemoteVersion);
            Assert.True(p1.NeedToUpdate);
            Assert.False(packages[1].NeedToUpdate);
            Assert.Equal(0, packages[2].LocalVersion);
            Assert.True(packages[2].NeedToUpdate);
        }

        [Fact]
        public void PackagesAreSelectedByServiceAndVersion() {
            AppConfigPackages packages = new AppConfig(Json).Packages;
            AppConfigPackage[] ofA = packages.GetPackagesByServiceName("a");
            // Selections keep the order of the JSON array.
            Assert.Equal(new string[] { "p1", "p3" }, new string[] { ofA[0].PackageName, ofA[1].PackageName });
            Assert.Empty(packages.GetPackagesByServiceName("c"));
            AppConfigPackage[] outdated = packages.GetPackagesForUpdate();
            Assert.Equal(new string[] { "p1", "p3" }, new string[] { outdated[0].PackageName, outdated[1].PackageName });
        }

        [Fact]
        public void ConfigWithoutPackagesHasNone() {
            Assert.Equal(0, new AppConfig().Packages.Count);
            // A config with no packages key, whether built empty or from {}, yields an empty list
            // rather than failing.
            Assert.Empty(new AppConfig("{}").Packages.GetPackagesForUpdate());
        }

        [Fact]
        public void NodeWrittenIsSeenInJson() {
            AppConfig config = new AppConfig(Json);
            AppConfigNode node = config.GetNode("p1");
            // A node not yet written reads as null; a written value must survive ToJson and a
            // reparse.
            Assert.Null(node.Json);
            node.Json = "data";
            Assert.Equal("data", (string)new AppConfig(config.ToJson().ToString()).GetNode("p1").Json);
        }
    }
}
