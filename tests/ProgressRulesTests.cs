/*
 * Tests saved player progress and the store listing on their own, without a scene. Progress builds
 * a UserProgress from a JSON string, and Parser builds a StoreListingParser and parses its
 * listing. The tests cover the defaults for an empty string, equipment kept per gender, ownership
 * keyed by the id without its colour suffix, and a round trip through ToString. They also cover
 * the money value of equipped items and price and detail lookup in each gender's list.
 */
using System.Linq;
using System.Reflection;
using IXTEVIO.Models;
using Xunit;

namespace WrathOfFighters.Tests
{
    // The saved progress (UserProgress) and the shop's listing (StoreListingParser).
    public class ProgressRulesTests
    {
        static UserProgress Progress(string json = "")
        {
            var p = new UserProgress();
            // Init is non-public on the base class, so reflection selects the instance overload
            // taking one string. An empty string gives a new player's defaults, and ToString
            // output reloads a saved state.
            typeof(DictionaryBaseObject).GetMethod("Init", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(string) }, null)
                .Invoke(p, new object[] { json });
            return p;
        }

        static StoreListingParser Parser()
        {
            var p = new StoreListingParser();
            // Parse runs before the parser is returned, so every lookup in these tests sees a
            // filled listing.
            p.Parse();
            return p;
        }

        [Fact]
        public void ANewPlayerStartsWithTheDefaults()
        {
            var p = Progress();
            Assert.Equal(500, (int)p.Money);
            Assert.Equal(5, (int)p.Lives);
            Assert.Equal(1, (int)p.Level);
            Assert.Equal(0, (int)p.EXP);
            Assert.Equal(UserGender.Male, p.Gender);
            // -1 means no life is being regained. ServicesTests expects the same -1 to be saved
            // once lives are full.
            Assert.Equal(-1, p.LoseLifeTime);
            Assert.Equal(14, p.EquipedItems.Count);
            Assert.Equal("z5DHPA27", p.GetEquipedItemId(ItemTypes.Face));
            // An equipped id may carry a colour after a hyphen, while ownership is checked on the
            // base id. So the default bottom is owned under its base id but not with the suffix.
            Assert.Equal("wN498Xu2-black", p.GetEquipedItemId(ItemTypes.Bottom));
            foreach (var id in new[] { "none", "z5DHPA27", "wN498Xu2", "98Z3NApC", "6pfFkuGh", "DUcuJbfm" })
                Assert.True(p.IsOwnedItem(id), id);
            Assert.False(p.IsOwnedItem("wN498Xu2-black"));
            Assert.False(p.IsOwnedItem("Kq3mT8vZ"));
        }

        [Fact]
        public void EquipmentIsKeptPerGenderAndOwnedWithoutItsColour()
        {
            var p = Progress();
            // Equipment is kept per gender. The shirt equipped as female reads empty as male and
            // is back after switching to female again.
            p.Gender = UserGender.Female;
            p.EquipItem("Qs8hVc3X-blue", ItemTypes.Shirt);
            Assert.Equal("Qs8hVc3X-blue", p.GetEquipedItemId(ItemTypes.Shirt));
            p.Gender = UserGender.Male;
            Assert.Equal("", p.GetEquipedItemId(ItemTypes.Shirt));
            p.Gender = UserGender.Female;
            // Recording equipped items as owned strips the colour suffix, so only the base id
            // becomes owned.
            p.AddEquipedItemsToOwnedItems();
            Assert.True(p.IsOwnedItem("Qs8hVc3X"));
            Assert.False(p.IsOwnedItem("Qs8hVc3X-blue"));
            p.UnEquipItem(ItemTypes.Shirt);
            Assert.Equal("", p.GetEquipedItemId(ItemTypes.Shirt));
            // This hat is set with the false flag, then resolved against the listing and moved to
            // owned items. After that it is expected to be unequipped.
            p.SetEquipedItems(ItemTypes.Hat, "Hb7RwN2c", false);
            p.GetEquipedItemDetails(Parser());
            p.AddEquipedItemsToOwnedItems();
            Assert.Equal("", p.GetEquipedItemId(ItemTypes.Hat));
        }

        [Fact]
        public void TheSavedJsonGivesBackTheProgress()
        {
            var p = Progress();
            p.Money = 1234;
            p.Lives = 2;
            p.Win = 3;
            p.LoseLifeTime = 99.5;
            p.Gender = UserGender.Female;
            p.EquipItem("Kq3mT8vZ", ItemTypes.Hat);
            p.AddOwnedItem("Kq3mT8vZ");
            // ToString writes the JSON that Init reads back. The reload keeps money, lives, wins,
            // the fractional LoseLifeTime, gender, equipment and ownership.
            var r = Progress(p.ToString());
            Assert.Equal(1234, (int)r.Money);
            Assert.Equal(2, (int)r.Lives);
            Assert.Equal(3, (int)r.Win);
            Assert.Equal(99.5, r.LoseLifeTime);
            Assert.Equal(UserGender.Female, r.Gender);
            Assert.Equal("Kq3mT8vZ", r.GetEquipedItemId(ItemTypes.Hat));
            Assert.True(r.IsOwnedItem("Kq3mT8vZ"));
        }

        [Fact]
        public void EquippedItemsAddATenthOfTheirPrice()
        {
            var p = Progress();
            p.EquipItem("Kq3mT8vZ", ItemTypes.Hat);
            p.EquipItem("Jd5vQa8N", ItemTypes.Glasses);
            // Details are looked up in the listing before the money is summed, and again after the
            // shirt is equipped so the new item has a price. The hat costs 150 in ShopTests, so 25
            // means hat and glasses together cost 250. The shirt costs 250, which raises the sum
            // to 500 and the result to 50.
            p.GetEquipedItemDetails(Parser());
            Assert.Equal(25, (int)p.GetMoneyWithEquipedItems());
            p.EquipItem("Qs8hVc3X-blue", ItemTypes.Shirt);
            p.GetEquipedItemDetails(Parser());
            Assert.Equal(50, (int)p.GetMoneyWithEquipedItems());
        }

        [Fact]
        public void PricesAreLookedUpInTheListOfTheHerosGender()
        {
            var p = Parser();
            // The flag picks the gender's list, and true is the male list because the
            // male-targeted shirt is found only with true. An id missing from that list prices at
            // 0 rather than failing.
            Assert.Equal(200, (int)p.GetPriceOf("Mf7gUo2W", ItemTypes.Face, true));
            Assert.Equal(0, (int)p.GetPriceOf("Mf7gUo2W", ItemTypes.Face, false));
            Assert.Equal(250, (int)p.GetPriceOf("Lr2kFz7H", ItemTypes.Hair, true));
            Assert.Equal(0, (int)p.GetPriceOf("nope0000", ItemTypes.Hat, true));
            // Listings keep their listing order, with the default face first.
            Assert.Equal(new[] { "z5DHPA27", "Mf7gUo2W" }, p.GetStoreListingOf(ItemTypes.Face, true).Select(i => i.ID));
            Assert.Equal(new[] { "98Z3NApC", "Ez1nHq5J" }, p.GetStoreListingOf(ItemTypes.Face, false).Select(i => i.ID));
        }

        [Fact]
        public void ListingDetailsCarryTypeColoursLocksAndLevels()
        {
            var p = Parser();
            var shirt = p.GetDetailOf("Qs8hVc3X", ItemTypes.Shirt, true);
            Assert.Equal(ItemTypes.Shirt, shirt.Type);
            // Colors is a flags value combining every colour the item is offered in.
            Assert.Equal(ItemColors.Blue | ItemColors.Green | ItemColors.Red, shirt.Colors);
            Assert.Equal(ItemTarget.Male, shirt.Target);
            Assert.Equal(ItemTypes.Face, p.GetDetailOf("Ez1nHq5J", ItemTypes.Face, false).Type);
            Assert.Equal(4, (int)p.GetDetailOf("Ez1nHq5J", ItemTypes.Face, false).UnlockedLevel);
            Assert.True(p.GetDetailOf("Vn6yDg1R", ItemTypes.Mask, true).Locked);
            // GetDetailOf returns null for an id that is absent from the chosen gender's list.
            Assert.Null(p.GetDetailOf("Qs8hVc3X", ItemTypes.Shirt, false));
            Assert.Null(p.GetDetailOf("nope0000", ItemTypes.Hat, true));
        }
    }
}
