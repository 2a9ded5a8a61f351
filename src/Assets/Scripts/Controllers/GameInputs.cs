/*
 * Gives static access to on-screen controls: a thumbstick axis and a list of button handlers
 * looked up by name. The instance is set in Awake, or found in the scene on first use.
 */
using IXTEVIO.Enums;
using UnityEngine;
using System.Collections.Generic;

namespace IXTEVIO.Controllers
{ 
	public class GameInputs : MonoBehaviour
	{
		private static GameInputs _instance;
		public DXThumbstick thumbstick;
		public List<ButtonHandler> Handlers;

		public static GameInputs Instance
		{
			get
			{
				if (!_instance)
				{
					_instance = GameObject.FindObjectOfType<GameInputs>();
				}
				return _instance;
			}
		}

		void Awake()
		{
			_instance = this;
		}

		public static void RegisterButton(ButtonHandler button)
		{
			if (!Instance.Handlers.Contains(button))
			{
				Instance.Handlers.Add(button);
			}
		}

		public static void SetButtonStatus(ButtonName btn, bool isDown)
		{
		}

		public static float GetAxis()
		{
			return Instance.thumbstick.GetAxis();
		}

		public static bool GetButtonDown(ButtonName key)
		{
			if (Instance.Handlers.Count == 0)
			{
				return false;
			}
			// Returns the state of the first handler whose name matches. RegisterButton adds each
			// handler at most once.
			foreach (var handler in Instance.Handlers)
			{
				if (handler.Name == key)
				{
					return handler.IsDown();
				}
			}
			return false;
		}
	}
}
