using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Xunit;

namespace PelvoVio.Tests
{
    public class LaunchTests : AppTest
    {
        [Fact]
        public void Splash_AnimatesIgnoresBackThenOpensLoginThroughMainActivity()
        {
            Launch(splash: true);
            WaitFor("== SplashActivity ==");
            WaitFor("ImageView imageView: splash_animation, animation-list of 1 frame(s), running");
            Do("back");
            Assert.DoesNotContain("(the app is closed)", After(500));
            WaitFor("(MainPage) ==", 10);
            WaitFor("Version 1.0");
            Assert.IsType<DataManager>(App.DataManager);
        }

        [Fact]
        public void IsLoggedInStored_OpensTheTabs()
        {
            using (var file = File.Create(Path.Combine(DataFolder, "PropertyStore.forms")))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(file, new Dictionary<string, object> { ["IsLoggedIn"] = true });
            Launch();
            WaitFor("tabs: [Menu] Profile");
        }
    }
}
