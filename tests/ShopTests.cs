/*
 * Tests the hero customisation popup end to end. Choosing an item puts its sprite on the displayed
 * hero and adds its price to a running debt shown in TotalCostLabel. Apply pays that debt from the
 * money, saves and marks the items owned, while Escape undoes choices not yet applied. Other tests
 * cover Apply without enough money or without a connection, and how pad focus and the centred
 * scroll view follow the chosen item.
 */
using UnityEngine;
using Xunit;

namespace WrathOfFighters.Tests
{
    // The hero customization and the shop, and the rules of its debt and apply.
    public class ShopTests : GameTest
    {
        [Fact]
        public void ChoosingAndApplyingAnItemDressesTheHeroAndPaysForIt()
        {
            Menu();
            string shown = Run("click HeroButton", "click HatIcon", "show");
            // Unowned items show a price, and items needing a higher level show that level
            // instead, since the player is level 1.
            Assert.Contains("Price: 150", shown);
            Assert.Contains("Price: Level 5", shown);
            Assert.Contains("LevelLabel: 1", shown);
            Run("click " + Item("Kq3mT8vZ"));
            Assert.Equal("Kq3mT8vZ", Part("MaleHero", "Hat").sprite.name);
            // The debt is shown negative. After Apply, money goes from 500 to 350 and the debt to
            // 0, the save is logged, and the hat no longer shows a price because it is owned.
            Assert.Contains("TotalCostLabel: -150", Show());
            shown = Run("click ApplyButton", "show");
            Assert.Contains("HeroMoneyLabel: 350", shown);
            Assert.Contains("TotalCostLabel: 0", shown);
            Assert.Contains("save saved-item", shown);
            Assert.DoesNotContain("Price: 150", shown);
            Assert.Equal("350", Saved("mo"));
        }

        [Fact]
        public void AColourChoosesTheSpritesAndBackUndoesUnappliedChoices()
        {
            Menu();
            Run("click HeroButton", "click ShirtIcon");
            // The shirt offers three colour buttons and no fourth, matching the three colour flags
            // in its listing. Picking one shows the torso and costs 250.
            Run("click " + Item("Qs8hVc3X"));
            Assert.True(GameObject.Find("Color3"));
            Assert.False(GameObject.Find("Color4"));
            Run("click Color2");
            Assert.True(Part("MaleHero", "Torso").gameObject.activeSelf);
            Assert.Contains("TotalCostLabel: -250", Show());
            // Escape undoes the unapplied choice. The debt returns to 0, money stays 500, and the
            // torso is hidden, still hidden when the popup is reopened.
            string shown = Run("press Escape", "show");
            Assert.Contains("TotalCostLabel: 0", shown);
            Assert.Contains("HeroMoneyLabel: 500", shown);
            Assert.False(Part("MaleHero", "Torso").gameObject.activeSelf);
            Run("press Escape", "click HeroButton");
            Assert.False(Part("MaleHero", "Torso").gameObject.activeSelf);
        }

        [Fact]
        public void ChoosingAnOwnedItemClearsTheSlotsDebt()
        {
            Menu();
            Run("click HeroButton", "click FaceIcon");
            // Choosing an owned item in the same slot replaces that slot's debt instead of adding
            // to it, so -200 becomes 0.
            Run("click " + Item("Mf7gUo2W"));
            Assert.Contains("TotalCostLabel: -200", Show());
            Run("click " + Item("z5DHPA27"));
            Assert.Contains("TotalCostLabel: 0", Show());

            // back to the hat chosen at the last apply
            Run("press Escape", "click HatIcon");
            // With none applied, choosing the hat adds its price, and choosing none again clears
            // it.
            Run("click " + Item("none"), "click ApplyButton", "click " + Item("Kq3mT8vZ"));
            Assert.Contains("TotalCostLabel: 0", Run("click " + Item("none"), "show"));
        }

        [Fact]
        public void ApplyWithoutEnoughMoneyPaysNothing()
        {
            // With 100 against a price of 150, Apply leaves money and debt as they were, saves
            // nothing and keeps the Apply button.
            CloudSave("{\"mo\":100}");
            Menu();
            Run("click HeroButton", "click HatIcon");
            string shown = Run("click " + Item("Kq3mT8vZ"), "click ApplyButton", "show");
            Assert.Contains("HeroMoneyLabel: 100", shown);
            Assert.Contains("TotalCostLabel: -150", shown);
            Assert.DoesNotContain("save saved-item", shown);
            Assert.True(GameObject.Find("ApplyButton"));
        }

        [Fact]
        public void ApplyWithoutInternetShowsNoInternet()
        {
            Menu();
            // The connection is dropped while the hero popup is open. Apply then shows
            // NoInternetPopup, and the 350 a paid apply would leave is not saved.
            Run("click HeroButton", "call ConnectivityManager OnConnectivityChanged False", "press Escape");
            Run("click HatIcon");
            string shown = Run("click " + Item("Kq3mT8vZ"), "click ApplyButton", "show");
            Assert.Contains("popup NoInternetPopup", shown);
            Assert.DoesNotContain("save saved-item", shown);
            Assert.NotEqual("350", Saved("mo"));
        }

        [Fact]
        public void FocusMovesByPadOrFollowsTheChosenItemAndCentresTheScrollView()
        {
            Menu();
            Run("click HeroButton", "click HatIcon");
            // The grid's centred object is the focused item, which at first is the none item.
            var grid = Find<UICenterOnChild>("Grid");
            var first = grid.centeredObject;
            Assert.Equal("none", first.GetComponent<IXTEVIO.Views.StoreItemUI>().Details.ID);

            // the pad: right moves the focus to the next item and centres the view on it, Return chooses it
            Run("press RightArrow", "wait 0.1");
            Assert.Equal("Kq3mT8vZ", grid.centeredObject.GetComponent<IXTEVIO.Views.StoreItemUI>().Details.ID);
            Assert.Same(grid.centeredObject, UICamera.selectedObject);
            Assert.True(grid.centeredObject.GetComponent<IXTEVIO.Views.FocusableUI>().focusSprite.enabled);
            Assert.False(first.GetComponent<IXTEVIO.Views.FocusableUI>().focusSprite.enabled);
            // The focused item is centred on the displaying group to within one unit.
            Assert.Equal(GameObject.Find("DisplayingGroup").transform.position.x, grid.centeredObject.transform.position.x, 1);
            Assert.Contains("TotalCostLabel: -150", Run("press Return", "show"));
            Assert.Equal("Kq3mT8vZ", Part("MaleHero", "Hat").sprite.name);

            // Clicking an item also moves focus, selection and centring to it.
            Run("click " + Item("none"));
            Assert.Same(first, grid.centeredObject);
            Assert.Same(first, UICamera.selectedObject);
        }
    }
}
