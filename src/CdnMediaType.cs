/*
 * Enumerates kinds of CDN media. None is explicitly zero, and every other member is numbered
 * implicitly in declaration order, so CinemaGraphic is 1 and each later member is one more than
 * the one before. The earlier members carry a LegacyName attribute with an alternate string;
 * AttributeAdvertising and every member from FilmTrailerFull onward have none.
 */
namespace Calrevel.PelvoLor {
    public enum CdnMediaType {
        None = 0,

        [Calrevel.PelvoLor.Utils.LegacyName("Cinemas")]
        CinemaGraphic,

        [Calrevel.PelvoLor.Utils.LegacyName("CinemaGallery")]
        CinemaGallery,

        [Calrevel.PelvoLor.Utils.LegacyName("Events")]
        EventPosterGraphic,

        [Calrevel.PelvoLor.Utils.LegacyName("EventGallery")]
        EventGallery,

        [Calrevel.PelvoLor.Utils.LegacyName("Movies")]
        FilmPosterGraphic,

        [Calrevel.PelvoLor.Utils.LegacyName("FilmAdvertising")]
        FilmAdvertising,

        [Calrevel.PelvoLor.Utils.LegacyName("MovieBanner")]
        FilmTitleGraphic,

        [Calrevel.PelvoLor.Utils.LegacyName("Concessions")]
        ItemGraphic,

        /// <summary>
        /// This LegacyName string holds two comma-separated names, unlike the single names on the
        /// members above it.
        /// </summary>
        [Calrevel.PelvoLor.Utils.LegacyName("MovieRatings,RatingGraphic")]
        RatingIconGraphic,
        
        [Calrevel.PelvoLor.Utils.LegacyName("SessionAttribute,AttributeIcon")]
        AttributeIconGraphic,

        /// <summary>
        /// This member has no LegacyName, and its implicit value is 11. Inserting any member above
        /// it would shift its value and every later value.
        /// </summary>
        AttributeAdvertising,

        [Calrevel.PelvoLor.Utils.LegacyName("ShowTypes")]
        ShowTypeGraphic,

        [Calrevel.PelvoLor.Utils.LegacyName("ShowTypeGallery")]
        ShowTypeGallery,

        FilmTrailerFull,

        FilmTrailerShort,

        TicketTypeGraphic,
        SeatGraphic,
        AdvertisingProfileItem,
        LoyaltyClubs,
        LoyaltyClubBanner,
        LoyaltyClubLogin,
        LoyaltyClubPayment,
        LoyaltyClubHomeBanner,
        LoyaltyClubHeader,
        LoyaltyMembershipPrograms,
        LoyaltyRewardShopItems,
        PromotionAdvertising,
        PromotionGraphic
    }
}
