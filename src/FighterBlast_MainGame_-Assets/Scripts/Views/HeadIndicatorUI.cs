/*
 * Shows a fighter's head indicator. Init activates it and sets up its customization, with or
 * without a game state. SetState records the state and shows the Status sprite for every state
 * other than Normal.
 */
using UnityEngine;

namespace IXTEVIO.Views
{
	public class HeadIndicatorUI : MonoBehaviour
	{
		public enum IndicatorState
		{
			Normal,
			Disconnected,
			Dead,
		}
		
		public IndicatorState CurrentState;
		
		public SpriteRenderer Status;
		public FighterCustomization Customization;
		
		public void Init(GameState state)
		{
			gameObject.SetActive(true);
			
			Customization.Init(state);
		}
		
		public void Init()
		{
			gameObject.SetActive(true);
			
			Customization.Init();
		}
		
		public void SetState(IndicatorState state)
		{
			CurrentState = state;
			
			switch (state)
			{
			case IndicatorState.Normal:
				Status.gameObject.SetActive(false);
				break;
			default:
				Status.gameObject.SetActive(true);
				break;
			}
		}
	}
}
