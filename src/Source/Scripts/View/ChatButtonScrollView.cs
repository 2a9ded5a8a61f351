/*
 * Builds a scrollable list of NGUI buttons at Start, one per entry in Messages, under Grid. Each
 * button's click calls the OnItemClicked target and method through its own delegate, with the
 * button given as the "sender" parameter. ShowOrHide toggles the parent object, and OnEnable
 * resets the scroll position when the view reappears.
 */
using System;
using UnityEngine;

namespace IXTEVIO.Views
{
    public class ChatButtonScrollView : MonoBehaviour
    {


        //**********************//
        #region Methods

        private void OnEnable()
        {
            // _scrollView is only assigned in Start, so the first OnEnable, which runs before
            // Start, skips the reset.
            if (_scrollView)
            {
                _scrollView.ResetPosition();
            }
        }

        // Use this for initialization
        void Start()
        {
            _scrollView = GetComponent<UIScrollView>();

            // Create buttons dynamically
            for (int i = 0; i < Messages.Length; i++)
            {
                string message = Messages[i];
                FocusableUI button = (FocusableUI)Instantiate(ButtonPrefab);
                button.centerOfChild = CenterOnChild;
                Transform buttonTransform = button.transform;

                // 绑定UIScrollView
                if (_scrollView)
                {
                    // UIDragScrollView lets a drag that starts on a button scroll the list instead
                    // of stopping at the button.
                    buttonTransform.gameObject.AddComponent<UIDragScrollView>().scrollView = _scrollView;
                }

                Grid.AddChild(buttonTransform);
                // Set after AddChild so the button ends up at unit scale under the grid, whatever
                // scale the reparenting left.
                buttonTransform.localScale = Vector3.one;

                // UIGrid重新布局时，排序混乱，暂时不知道原因
                button.name = i.ToString();

                // Set text
                button.GetComponentInChildren<UILabel>().text = message;

                // Bind on Item Clicked
                EventDelegate newClickedDelegate = new EventDelegate(this.OnItemClicked.target, this.OnItemClicked.methodName);

                // A separate delegate per button copies OnItemClicked's target and method, so each
                // button carries its own parameter built from the button and "sender".
                newClickedDelegate.parameters[0] = new EventDelegate.Parameter(button, "sender");

                button.GetComponent<UIButton>().onClick.Add(newClickedDelegate);
            }
        }

        public void ShowOrHide()
        {
            if (!_parent)
            {
                _parent = transform.parent;
            }

            if (_parent)
            {
                GameObject target = _parent.gameObject;
                // Uses activeInHierarchy, so a parent hidden only because an ancestor is inactive
                // counts as hidden and gets activated.
                target.SetActive(!target.activeInHierarchy);
            }
        }

        #endregion
        //**********************//


        //**********************//
        #region Members

        private UIScrollView _scrollView;
        private Transform _parent;

        public FocusableUI ButtonPrefab;
        public UICenterOnChild CenterOnChild;
        public UIGrid Grid;
        public String[] Messages;
        public EventDelegate OnItemClicked;

        #endregion
        //**********************//
    }
}
