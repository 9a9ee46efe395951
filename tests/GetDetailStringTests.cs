using System.Numerics;
using JalbeRix;
using Xunit;

namespace Game.Tests
{
    public class GetDetailStringTests
    {
        [Fact]
        public void BigIntegerAppendsZerosPastThePadBlock()
        {
            Assert.Equal(new BigInteger(250000), GetDetailString.GetBigInteger("25", 4));
            string padded = GetDetailString.GetUsefulString("7", 250);
            Assert.Equal(251, padded.Length);
            Assert.Equal("7" + new string('0', 250), padded);
        }
    }
}
