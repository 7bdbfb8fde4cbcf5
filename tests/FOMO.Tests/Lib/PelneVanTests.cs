/*
 * Exercises the PelneVan helpers: DI resolving the JSON serializer, the JSON and HTTP content
 * extensions built on it, value comparisons, and the reversible string shuffle.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Central_API.DTO;
using PelneVan.Core;
using Xunit;

namespace FOMO.Tests.Lib
{
    public class PelneVanTests
    {
        [Fact]
        public async Task DI_finds_json_serializer_and_extensions_use_it()
        {
            var ser = DI.Resolve<IJSONSerializer>();
            Assert.Equal(typeof(IJSONSerializer).Assembly, ser.GetType().Assembly);
            // Two resolves give one instance, so the serializer is held as a single shared object.
            Assert.Same(ser, DI.Resolve<IJSONSerializer>());

            var req = new LoginRequestData("rova.pink", "u", "p", "dev", "push", ClientPlatforms.Mob_Adr, Languages.VN_Vie);
            var json = req.ToJsonString();
            Assert.Equal(ser.ToString(req), json);
            // Enums are written as numbers: Mob_Adr appears as 2.
            Assert.Contains("\"Platform\":2", json);

            var back = Ext.FromJson<LoginRequestData>(json);
            Assert.Equal(("u", ClientPlatforms.Mob_Adr, Languages.VN_Vie), (back.Username, back.Platform, back.Language));

            HttpContent content = req.ToHttpStringContent();
            // The content type carries no charset parameter, only the media type.
            Assert.Equal("application/json", content.Headers.ContentType.ToString());
            Assert.Equal(json, await content.ReadAsStringAsync());
        }

        [Fact]
        public void Ext_IsAny_IsAll_IsNotThese_compare_values()
        {
            Assert.True(ClientPlatforms.Mob_Adr.IsAny(ClientPlatforms.Web, ClientPlatforms.Mob_Adr));
            Assert.False(5.IsAny(4, 6));
            Assert.True(7.IsAll(7, 7) && !7.IsAll(7, 8));
            Assert.False(new string('a', 2).IsNotThese("b", "aa"));
        }

        [Theory]
        [InlineData("", 5)]
        [InlineData("a", 5)]
        [InlineData("abcdefghijklmnopqrstuvwxyz0123456789", 42)]
        [InlineData("abcdefghijklmnopqrstuvwxyz0123456789", -7)]
        public void Shuffle_DeShuffle_round_trip(string text, int key)
        {
            var shuffled = text.Shuffle(key);
            Assert.Equal(text.Length, shuffled.Length);
            // Strings of ten characters or fewer may shuffle to themselves, so only longer ones
            // must change; the empty, one-letter and negative-key cases still have to round trip.
            if (text.Length > 10)
                Assert.NotEqual(text, shuffled);
            Assert.Equal(text, shuffled.DeShuffle(key));
        }
    }
}
