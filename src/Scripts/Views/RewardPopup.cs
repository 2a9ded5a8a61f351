/*
 * Shows a reward as "+N". Outside scene 2, it hides itself three seconds after enabling and
 * ignores the back key. In scene 2, it waits for the base back-key handler.
 */
using UnityEngine;
using System.Collections;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
	public class RewardPopup : DXPopup
	{
		public UILabel RewardLabel;
		
		public void Show(int reward)
		{
			RewardLabel.text = "+" + reward;
			Show();
		}
		
		public override void OnBackKeyPressed()
		{
			if (Application.loadedLevel == 2)
				base.OnBackKeyPressed();
		}
		
		void OnEnable()
		{
			if (Application.loadedLevel != 2)
				StartCoroutine(DelayHide());
		}
		
		IEnumerator DelayHide()
		{
			yield return new WaitForSeconds(3);
			Hide();
		}
	}
}
