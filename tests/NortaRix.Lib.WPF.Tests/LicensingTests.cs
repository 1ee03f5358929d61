using NortaRix.Lib.WPF.Helpers;
using NortaRix.Lib.WPF.Licensing;
using System;
using System.Reflection;
using Xunit;

namespace NortaRix.Lib.WPF.Tests
{
    public class LicensingTests
    {
        // A direct call to an internal method makes Mono read the library's assembly attributes,
        // and it aborts on ThemeInfo, whose PresentationFramework it lacks; a delegate skips that.
        private static readonly Func<string, string> ExtractCommonNameFromDN = (Func<string, string>)Delegate.CreateDelegate(
            typeof(Func<string, string>), typeof(RuntimeLicense).GetMethod(nameof(RuntimeLicense.ExtractCommonNameFromDN), BindingFlags.NonPublic | BindingFlags.Static));

        [Fact]
        public void ExtractCommonNameFromDNGivesTheSerialNumber()
        {
            Assert.Equal("123", ExtractCommonNameFromDN("CN=Maker, SERIALNUMBER=123, O=Org"));
            Assert.Equal("", ExtractCommonNameFromDN("CN=Maker, O=Org"));
            Assert.Throws<ArgumentNullException>(() => ExtractCommonNameFromDN("  "));
        }

        [Fact]
        public void AnUnsignedBuildIsRefusedOnTheFirstUseOfLibHelper()
        {
            var ex = Assert.Throws<TypeInitializationException>(() => LibHelper.IsDebugMode);

            var refusal = Assert.IsType<TypeInitializationException>(ex.InnerException);
            Assert.Equal(typeof(LicenseProvider).FullName, refusal.TypeName);
        }
    }
}
