using UnityEngine;

namespace IXTEVIO.Views
{
	/// <summary>
	/// Focusable user interface which use for navigate on the screen
	/// </summary>
	public class FocusableUI : MonoBehaviour
	{
		/// <summary>
		/// The focus sprite.
		/// </summary>
		public UISprite focusSprite;
		/// <summary>
		/// Scroll view
		/// </summary>
		public UICenterOnChild centerOfChild;
		/// <summary>
		/// Is currently focus
		/// </summary>
		/// <value><c>true</c> if this instance is focus; otherwise, <c>false</c>.</value>
		public bool IsFocusted { get; private set; }
		
		/// <summary>
		/// The _navigation.
		/// </summary>
		protected UIKeyNavigation _navigation;
		/// <summary>
		/// Gets the navigation.
		/// </summary>
		/// <value>The navigation.</value>
		public UIKeyNavigation Navigation
		{
			get
			{
				// The component is added only while this object is active in the hierarchy. When
				// it is inactive this returns null, so every caller checks the result.
				if (!_navigation)
				{
					_navigation = this.GetComponent<UIKeyNavigation>();//find in the current game object if there is one.
					
					if (!_navigation)
					{
						if (this.gameObject && this.gameObject.activeInHierarchy)//if this script is active
						{
							_navigation = this.gameObject.AddComponent<UIKeyNavigation>();//then add UIKeyNavigation
						}
					}
				}
				
				return _navigation;
			}
		}

		private UIPlaySound _btnSound;
		// Called when object is enabled or creation
		void OnEnable()
		{
			// _btnSound exists only after Start, so the first enable skips this. Later enables
			// reload the volume from the "sfx" preference.
			if(_btnSound)
			{
				_btnSound.volume = PlayerPrefs.GetFloat("sfx",1f);
			}

			// With no sprite assigned, the first UISprite among the children is used as the focus
			// border.
			if (!focusSprite) focusSprite = this.GetComponentInChildren<UISprite>();
			
			SetFocus(false);
		}
		
		/// <summary>
		/// Shared by all instances, so at most one FocusableUI shows focus at a time.
		/// </summary>
		private static FocusableUI _activeFocus;
		
		// Called when Start method is called before Update method
		protected virtual void Start()
		{
			// Starting as true makes the first LateUpdate see a change when this is not the
			// current navigation, and clear the focus state.
			IsFocusted = true;

			var btn = this.GetComponent<UIButton>();
			if(btn)
			{
				_btnSound = this.gameObject.AddComponent<UIPlaySound>();
				_btnSound.volume = PlayerPrefs.GetFloat("sfx",1f);
				_btnSound.audioClip = Resources.Load<AudioClip>("Tap");
				_btnSound.trigger = UIPlaySound.Trigger.OnClick;
			}
		}
		
		// Called after all Update methods are executed and just before rendering
		protected virtual void LateUpdate()
		{
			// Reading Navigation here may add a UIKeyNavigation on the first frame.
			bool isFocus = UIKeyNavigation.current == Navigation;//check to see if the keyboard has focus on this particular object
			
			if (isFocus != IsFocusted)//if the focus state changed. Here is the magic that triggers all button navigation using keyboard.
			{
				IsFocusted = isFocus;
				SetFocus(isFocus);
			}
		}
		
		/// <summary>
		/// Sets the focus.
		/// </summary>
		/// <param name="value">If set to <c>true</c> value.</param>
		public virtual void SetFocus(bool value)
		{
			try
			{
				if (value)
				{
					if (focusSprite) focusSprite.enabled = true;//show the border sprite
					
					if (Navigation)
					{
						Navigation.startsSelected = true;
					}
					
					UICamera.selectedObject = this.gameObject;//get the object focus
					
					//for Scroll view
					if (centerOfChild)
					{
						centerOfChild.CenterOn(this.transform);
					}
					
					//shut down other Focusable object
					if (_activeFocus && _activeFocus != this) _activeFocus.SetFocus(false);
					_activeFocus = this;
				}
				else
				{
					if (focusSprite) focusSprite.enabled = false;
					
					if (Navigation)
					{
						Navigation.startsSelected = false;
					}
				}
			}
			catch (System.NullReferenceException)
			{
				//objects without sprite in child (exa:chat type button in chat panel) are checked above.
			}
		}
		
		// Called when object is destroy or disabled
		void OnDisable()
		{
			SetFocus(false);//shut the focus behavior	
		}

	}
}
