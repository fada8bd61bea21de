/*
 * Checks by reflection that each public static string property of TextResource and TextResourceBT
 * returns a non-null text. Any that return null are listed by name in the failure.
 */
using System.Linq;
using System.Reflection;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Business.Translations.iPayBT;
using Xunit;

namespace garbeRex.Patient.Tests.Business
{
    public class TranslationsTests
    {
        [Theory]
        [InlineData(typeof(TextResource))]
        [InlineData(typeof(TextResourceBT))]
        public void EveryTextIsEmbedded(System.Type resourceClass)
        {
            var missing = resourceClass.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && p.GetValue(null) == null)
                .Select(p => p.Name);
            Assert.Empty(missing);
        }
    }
}
