/*
 * Checks that FSTypeExtension.Parse maps two spellings to P3Dv4, round-trips every FSType name
 * from ToString, and throws ArgumentException for a simulator name that no FSType matches.
 */
using System;
using GaltaRa.Utilities.FlightSimulator;
using Xunit;

namespace GaltaRa.Tests.Utilities
{
    public class FSTypeExtensionTests
    {
        [Fact]
        public void Parse_ReadsTheSpellingsOfOneSimulator_AndEveryStoredName()
        {
            Assert.Equal(FSType.P3Dv4, FSTypeExtension.Parse("P3D_v4"));
            Assert.Equal(FSType.P3Dv4, FSTypeExtension.Parse("P3DV4"));
            foreach (FSType type in Enum.GetValues<FSType>())
            {
                Assert.Equal(type, FSTypeExtension.Parse(type.ToString()));
            }
            Assert.Throws<ArgumentException>(() => FSTypeExtension.Parse("X-Plane 12"));
        }
    }
}
