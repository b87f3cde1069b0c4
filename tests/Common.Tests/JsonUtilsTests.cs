/*
 * Checks that DateUtils.StartEndHours is written and read as hour-and-minute strings, with a full
 * day as 24:00, and that JsonUtils.GenerateChecksum follows content alone.
 */
using Newtonsoft.Json;

namespace Belrofen.Common.Tests
{
    public class JsonUtilsTests
    {
        [Fact]
        public void WorkHours_AreWrittenAndReadAsHoursAndMinutes()
        {
            var hours = new DateUtils.StartEndHours { Start = new TimeSpan(9, 0, 0), End = TimeSpan.FromHours(24) };

            var json = JsonConvert.SerializeObject(hours);
            Assert.Equal("{\"Start\":\"09:00\",\"End\":\"24:00\"}", json);

            var read = JsonConvert.DeserializeObject<DateUtils.StartEndHours>("{\"Start\":\"8:30\",\"End\":\"24:00\"}");
            Assert.Equal(new TimeSpan(8, 30, 0), read.Start);
            Assert.Equal(TimeSpan.FromHours(24), read.End);
            // Time text that cannot be read as hours and minutes must surface as
            // JsonSerializationException.
            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<DateUtils.StartEndHours>("{\"Start\":\"nine\"}"));
        }

        [Fact]
        public void Checksum_ChangesOnlyWithContent()
        {
            var a = new { Data = new[] { "r1", "r2" }, Count = 2 };
            // The extension call on a and the static call on a separately built object with equal
            // content must agree.
            Assert.Equal(a.GenerateChecksum(), JsonUtils.GenerateChecksum(new { Data = new[] { "r1", "r2" }, Count = 2 }));
            Assert.NotEqual(a.GenerateChecksum(), JsonUtils.GenerateChecksum(new { Data = new[] { "r1", "r3" }, Count = 2 }));
        }
    }
}
