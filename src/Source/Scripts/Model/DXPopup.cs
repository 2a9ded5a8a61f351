/*
 * Base class for popups driven by DXPopupManager. Show and Hide switch the GameObject and the
 * IsShowing flag together, and the back key by default asks the scene's manager to return to the
 * previous popup. Show(true) also records this popup on the manager's stack, which the manager's
 * ShowPopup does on its own.
 */
using UnityEngine;
using IXTEVIO.Managers;

namespace IXTEVIO.Models
{
    public abstract class DXPopup : MonoBehaviour
    {
        #region Methods

        /// <summary>
        /// addToStack is for popups opened directly instead of through DXPopupManager.ShowPopup,
        /// which already records the index.
        /// </summary>
        public virtual void Show(bool addToStack = false)
        {
            IsShowing = true;
            gameObject.SetActive(true);

            if (addToStack)
            {
                if (Manager)
                {
                    Manager.PushToStack(this);
                }
            }
        }

        public virtual void Hide()
        {
            IsShowing = false;
            gameObject.SetActive(false);    
        }

        public virtual void OnBackKeyPressed()
        {
            if (Manager)
            {
                Manager.MoveBackToPreviousPopup();
            }
        }

        #endregion

        #region Properties

        private DXPopupManager _manager;
        /// <summary>
        /// Found lazily and searched again once the cached manager is destroyed; callers check it
        /// because a scene may have no manager.
        /// </summary>
        public DXPopupManager Manager
        {
            get
            {
                if (!_manager)
                {
                    _manager = FindObjectOfType<DXPopupManager>();
                }
                return _manager;
            }
        }

        public bool IsShowing { get; protected set; }

        #endregion
    }
}
