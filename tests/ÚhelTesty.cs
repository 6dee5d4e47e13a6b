/*
 * xUnit tests for Úhel: values are normalised into the 0–360 range, and VIntervalu treats an
 * interval as running forward from start to end, wrapping past zero when start exceeds end.
 */
using Xunit;

namespace Rensanix.Tests
{
    public class ÚhelTesty
    {
        /// <summary>
        /// -30 wraps to 330, 361 to 1, and a double turn of 720 to 0, not 360.
        /// </summary>
        [Theory]
        [InlineData(-30, 330)]
        [InlineData(361, 1)]
        [InlineData(720, 0)]
        public void HodnotaSePřevedeDoRozsahu(double zadaný, double očekávaný)
        {
            Assert.Equal(očekávaný, new Úhel(zadaný).Hodnota);
        }

        [Fact]
        public void IntervalPřesNulu()
        {
            // Start 350 and end 10 span zero, so 5 and 355 lie inside while 20 does not.
            Úhel začátek = 350, konec = 10;
            Assert.True(((Úhel)5).VIntervalu(začátek, konec));
            Assert.True(((Úhel)355).VIntervalu(začátek, konec));
            Assert.False(((Úhel)20).VIntervalu(začátek, konec));
            Assert.True(((Úhel)30).VIntervalu(10, 50));
            Assert.False(((Úhel)5).VIntervalu(10, 50));
        }

        [Fact]
        public void OknoPřipojeníJakoVPustit()
        {
            // Hra.Pustit spojí dílky, jejichž úhly se liší nejvýš o 16°
            Úhel otestovaný = 5;
            double deltaÚhel = 16;
            // The window runs from 349 through zero to 21; 21 is the inclusive edge, and 22 just
            // misses.
            Assert.True(((Úhel)355).VIntervalu(otestovaný - deltaÚhel, otestovaný + deltaÚhel));
            Assert.True(((Úhel)21).VIntervalu(otestovaný - deltaÚhel, otestovaný + deltaÚhel));
            Assert.False(((Úhel)22).VIntervalu(otestovaný - deltaÚhel, otestovaný + deltaÚhel));
            Assert.False(((Úhel)340).VIntervalu(otestovaný - deltaÚhel, otestovaný + deltaÚhel));
        }
    }
}
