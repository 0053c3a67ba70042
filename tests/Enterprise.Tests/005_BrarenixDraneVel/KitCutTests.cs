using Brarenix.DraneVel.OEM;
using Xunit;

namespace Enterprise.Tests.BrarenixDraneVel
{
    public class KitCutTests
    {
        [Fact]
        public void RowsReportTheirFirstMissingFieldAndUntouchedRowsAreSkipped()
        {
            KitCutParams.Default_prod_quantity("1");
            KitCutParams.Default_unit_of_measurement_product("EA");
            KitCutParams.Default_unit_of_measurement_material("SF");

            Assert.Equal("valid", new KitCutMaterial("R-100", "12.5", "SF").is_valid());
            Assert.Equal("empty", new KitCutMaterial("", "", "SF").is_valid());
            Assert.Equal("empty", new KitCutMaterial(" ", "", "").is_valid());
            Assert.Equal("empty-roll_number", new KitCutMaterial("", "12.5", "SF").is_valid());
            Assert.Equal("empty-size", new KitCutMaterial("R-100", " ", "SF").is_valid());
            Assert.Equal("empty-measurement_type", new KitCutMaterial("R-100", "12.5", "").is_valid());
            Assert.Equal("empty-roll_number", new KitCutMaterial("", "", "M2").is_valid());

            Assert.Equal("valid", new KitCutProduct("P-7", "1", "EA").is_valid());
            Assert.Equal("empty", new KitCutProduct("", "1", "EA").is_valid());
            Assert.Equal("empty", new KitCutProduct("", "", "").is_valid());
            Assert.Equal("empty-part_number", new KitCutProduct("", "3", "EA").is_valid());
            Assert.Equal("empty-quantity", new KitCutProduct("P-7", "", "EA").is_valid());
            Assert.Equal("empty-measurement_type", new KitCutProduct("P-7", "1", " ").is_valid());
        }
    }
}
