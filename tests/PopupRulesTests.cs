/*
 * Checks the popup manager's back navigation and two small extension helpers without loading a
 * scene. A helper builds a manager over inactive popup objects. Each test drives ShowPopup,
 * MoveBackToPreviousPopup, ClearStack or the Escape key, then reads ActivePopup and the popups'
 * shown and active state. The last test calls IsOneOf and SameAs on enums, ints and strings,
 * including empty argument lists.
 */
using IXTEVIO.Managers;
using IXTEVIO.Models;
using UnityEngine;
using Xunit;

namespace WrathOfFighters.Tests
{
    // The popup stack's back navigation (DXPopupManager) on a bare engine, and Extends.
    public class PopupRulesTests : EngineTest
    {
        static (DXPopupManager, Popups[]) Popups(int count)
        {
            // One Popups component is made per index, starting inactive so a test can tell which
            // one a call activated. Assigning the array as PopupList makes ShowPopup(i) refer to
            // popups[i].
            var manager = new GameObject("PopupManager").AddComponent<DXPopupManager>();
            var popups = new Popups[count];
            for (int i = 0; i < count; i++)
            {
                var go = new GameObject("Popup" + i);
                go.SetActive(false);
                popups[i] = go.AddComponent<Popups>();
            }
            manager.PopupList = popups;
            return (manager, popups);
        }

        [Fact]
        public void BackReturnsToThePreviousPopupAndKeepsTheFirst()
        {
            var (m, p) = Popups(3);
            m.ShowPopup(0);
            m.ShowPopup(1);
            m.ShowPopup(2);
            // Showing a third popup is expected to hide the second, so only the top of the stack
            // is showing.
            Assert.False(p[1].IsShowing);
            // The key press only takes effect once a frame is stepped, and it should then act as
            // one back move.
            Engine.Press("Escape");
            Engine.Step(1 / 60f);
            Assert.Same(p[1], m.ActivePopup);
            Assert.True(p[1].IsShowing && p[1].gameObject.activeSelf);
            Assert.False(p[2].gameObject.activeSelf);
            // Two more back moves from popup 1 end at popup 0 and leave it showing. The bottom of
            // the stack stays active rather than leaving no popup.
            m.MoveBackToPreviousPopup();
            m.MoveBackToPreviousPopup();
            Assert.Same(p[0], m.ActivePopup);
            Assert.True(p[0].IsShowing);
        }

        [Fact]
        public void ShowingAStackedPopupAgainMovesItToTheTop()
        {
            var (m, p) = Popups(3);
            m.ShowPopup(0);
            m.ShowPopup(1);
            m.ShowPopup(2);
            // Showing popup 0 again moves it from the bottom to the top. Back then walks to 2 and
            // then 1, and 1 stays because it is now the bottom.
            m.ShowPopup(0);
            m.MoveBackToPreviousPopup();
            Assert.Same(p[2], m.ActivePopup);
            m.MoveBackToPreviousPopup();
            Assert.Same(p[1], m.ActivePopup);
            m.MoveBackToPreviousPopup();
            Assert.Same(p[1], m.ActivePopup);
        }

        [Fact]
        public void ClearingTheStackKeepsTheActivePopupOrNone()
        {
            var (m, p) = Popups(3);
            m.ShowPopup(0);
            m.ShowPopup(1);
            // ClearStack with no argument keeps the active popup but drops the history, so back
            // has nowhere to go.
            m.ClearStack();
            m.MoveBackToPreviousPopup();
            Assert.Same(p[1], m.ActivePopup);
            // Showing a popup directly instead of through the manager is expected to leave
            // ActivePopup and the stack unchanged.
            p[2].Show(true);
            m.MoveBackToPreviousPopup();
            Assert.Same(p[1], m.ActivePopup);
            // Passing false also drops the active popup.
            m.ClearStack(false);
            Assert.Null(m.ActivePopup);
        }

        [Fact]
        public void IsOneOfAndSameAs()
        {
            Assert.True(ItemTypes.Hair.IsOneOf(ItemTypes.Hat, ItemTypes.Hair));
            Assert.False(ItemTypes.Mask.IsOneOf(ItemTypes.Hat, ItemTypes.Hair));
            // With no candidates, IsOneOf returns false.
            Assert.False(ItemTypes.Mask.IsOneOf());
            Assert.True(3.IsOneOf(1, 2, 3));
            Assert.False(3.IsOneOf(new int[0]));
            // SameAs needs every argument to equal the receiver, and it is false for an empty
            // list.
            Assert.True(2.SameAs(2, 2));
            Assert.False(2.SameAs(2, 3));
            Assert.False("a".SameAs());
        }
    }
}
