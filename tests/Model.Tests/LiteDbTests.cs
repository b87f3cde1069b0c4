/*
 * Stores a Device in LiteDB over an in-memory stream. It checks that the entity's Id serves as the
 * document key for Update and FindById, and that the stream's LastModifiedUtc moves forward after
 * a later checkpointed write.
 */
using Belrofen.LiteDbSupport;
using Belrofen.Model;
using LiteDB;
using System.Threading;

namespace Model.Tests
{
    public class LiteDbTests
    {
        [Fact]
        public void EntityId_IsTheDocumentKey_AndMemoryStoreReportsItsLastWrite()
        {
            using var stream = new MemoryStreamWithTimestamp();
            using var db = new LiteDatabase(stream) { UtcDate = true };
            var devices = db.GetCollection<Device>("devices");
            devices.Insert(new Device { Id = "d1", MacAddress = "02fc00000001" });
            // The checkpoint pushes pending pages into the stream, so the timestamp taken next
            // reflects this write.
            db.Checkpoint();
            var before = stream.LastModifiedUtc;

            // The pause keeps the second timestamp from equalling the first on a coarse clock.
            Thread.Sleep(20);
            devices.Update(new Device { Id = "d1", MacAddress = "02fc00000002" });
            db.Checkpoint();

            Assert.Equal("02fc00000002", devices.FindById("d1").MacAddress);
            Assert.True(stream.LastModifiedUtc > before);
        }
    }
}
