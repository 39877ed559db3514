/*
 * Pins the exact URL strings UrlConstructor builds from a base address, together with the name
 * lookups of LegacyEnumValueMigrator and LanguageExtensions.EnumTryParse. These tests are pure,
 * with no files or network involved.
 */
using System;
using Calrevel.PelvoLor.Utils;
using Xunit;

namespace Calrevel.PelvoLor.Tests
{
    public class UrlAndEnumTests
    {
        [Fact]
        public void UrlConstructorBuildsEveryServiceUrl()
        {
            var urls = new UrlConstructor(new Uri("http://cdn.test/"));

            // Without a scheme argument, get URLs carry referenceScheme=Cinema; put URLs carry no
            // query at all.
            Assert.Equal("http://cdn.test/media/data/get/Movies_1?referenceScheme=Cinema", urls.CreateDataGetUrl("Movies_1").ToString());
            Assert.Equal("http://cdn.test/media/data/get/Movies_1?referenceScheme=HeadOffice", urls.CreateDataGetUrl("Movies_1", MediaDataReferenceScheme.HeadOffice).ToString());
            Assert.Equal("http://cdn.test/media/data/put/Movies_1", urls.CreateDataPutUrl("Movies_1").ToString());
            Assert.Equal("http://cdn.test/media/entity/get/FilmPosterGraphic/HO0001", urls.CreateEntityGetUrl(CdnMediaType.FilmPosterGraphic, "HO0001").ToString());
            Assert.Equal("http://cdn.test/media/entity/get/FilmPosterGraphic/HO0001?referenceScheme=Global", urls.CreateEntityGetUrl(CdnMediaType.FilmPosterGraphic, "HO0001", EntityReferenceScheme.Global).ToString());
            // Legacy image URLs place width, height and an optional sequence number in the query,
            // in that order.
            Assert.Equal("http://cdn.test/Image/Entity/ItemGraphic/7?width=10&height=20&sequenceNumber=2", urls.CreateEntityGetUrlLegacy(CdnMediaType.ItemGraphic, "7", 10, 20, sequenceNumber: 2).ToString());
            Assert.Equal("http://cdn.test/api/mediaclient/GetMediaMetaData", new UrlConstructor("http://cdn.test//").CreateMediaClientMetaDataUrl().ToString());
        }

        [Fact]
        public void LegacyEntityUrlWithEmptyIdIsNullUnlessShownIfEmpty()
        {
            var urls = new UrlConstructor("http://cdn.test");

            // An empty or null id gives no URL unless showIfEmpty is true, which keeps an empty
            // path segment before the query.
            Assert.Null(urls.CreateEntityGetUrlLegacy(CdnMediaType.ItemGraphic, "", 10, 20));
            Assert.Equal("http://cdn.test/Image/Entity/ItemGraphic/?width=10&height=20", urls.CreateEntityGetUrlLegacy(CdnMediaType.ItemGraphic, null, 10, 20, true).ToString());
        }

        [Fact]
        public void MigratorMapsLegacyAndCurrentNames()
        {
            var migrator = new LegacyEnumValueMigrator<CdnMediaType>();

            // Lookup trims and ignores case, and legacy names such as Movies and MovieRatings map
            // to their current values.
            Assert.Equal(CdnMediaType.FilmPosterGraphic, migrator.GetFromName(" MOVIES "));
            Assert.Equal(CdnMediaType.RatingIconGraphic, migrator.GetFromName("MovieRatings"));
            Assert.Equal(CdnMediaType.RatingIconGraphic, migrator.GetFromName("RatingGraphic"));
            Assert.Equal(CdnMediaType.AttributeAdvertising, migrator.GetFromName("attributeadvertising"));
            Assert.Null(migrator.GetFromName("Unknown"));
            // Legacy names come back in a fixed order; a value with none gives an empty list, not
            // null.
            Assert.Equal(new[] { "SessionAttribute", "AttributeIcon" }, migrator.GetLegacyNames(CdnMediaType.AttributeIconGraphic));
            Assert.Empty(migrator.GetLegacyNames(CdnMediaType.AttributeAdvertising));
        }

        [Fact]
        public void EnumTryParseNeverThrows()
        {
            Assert.True(LanguageExtensions.EnumTryParse("ItemGraphic", out CdnMediaType parsed));
            Assert.Equal(CdnMediaType.ItemGraphic, parsed);

            // EnumTryParse is case-sensitive, rejects empty text and non-enum types such as int,
            // and sets the output to default (None, 0) on failure.
            Assert.False(LanguageExtensions.EnumTryParse("itemgraphic", out parsed));
            Assert.Equal(CdnMediaType.None, parsed);
            Assert.False(LanguageExtensions.EnumTryParse("", out parsed));
            Assert.False(LanguageExtensions.EnumTryParse("1", out int number));
            Assert.Equal(0, number);
        }
    }
}
