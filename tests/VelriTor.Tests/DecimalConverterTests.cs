/*
 * Checks DecimalConverter both ways. Convert runs under pt-BR, set on the thread's current culture
 * and restored in finally so later code sees the old culture. ConvertBack is expected to read only
 * the digits, as cents.
 */
using System.Globalization;
using VelriTor.Util;
using Xunit;

namespace VelriTor.Tests
{
    public class DecimalConverterTests
    {
        readonly DecimalConverter conversor = new DecimalConverter();

        [Fact]
        public void ConvertMostraOValorComoMoeda()
        {
            var cultura = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                Assert.Equal("R$ 1.500,50", conversor.Convert("1500,5", typeof(string), null, CultureInfo.CurrentCulture));
            }
            finally
            {
                CultureInfo.CurrentCulture = cultura;
            }
        }

        [Theory]
        [InlineData("R$ 1.234,56", 1234.56)]
        [InlineData("abc", 0)]
        [InlineData("R$ 0,00", 0)]
        [InlineData("99999999999999999999", 0)]
        public void ConvertBackLeSoOsDigitosComoCentavos(string texto, double esperado)
        {
            // "R$ 1.234,56" gives 123456 cents, so 1234.56; "abc" and the twenty-digit text both
            // give 0.
            Assert.Equal((decimal)esperado, conversor.ConvertBack(texto, typeof(decimal), null, CultureInfo.CurrentCulture));
        }
    }
}
