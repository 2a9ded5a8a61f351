/*
 * A single loading indicator that is found in the scene on first use. Static Show and Hide switch
 * it on and off and move it to one of five positions, each recorded in the editor through the
 * context menu setters.
 */
using UnityEngine;

public class LoadingIndicator : MonoBehaviour
{
	private static LoadingIndicator _instance;
	
	public static LoadingIndicator Instance
	{
		get 
		{
			// The found instance is cached, and if none exists the static methods do nothing.
			if (!_instance)
				_instance = GameObject.FindObjectOfType<LoadingIndicator>();
			return _instance;
		}
	}
	
	private Transform _cacheTransform;
	public Transform CacheTransform
	{
		get
		{
			if (_cacheTransform == null)
				_cacheTransform = transform;
			return _cacheTransform;
		}
	}
	
	public Vector2 topLeft;
	public Vector2 topRight;
	public Vector2 bottomLeft;
	public Vector2 bottomRight;
	public Vector2 center;

	public static void Show()
	{
		if (Instance)
		{
			Instance.gameObject.SetActive(true);
			Instance.CacheTransform.position = Instance.bottomRight;
		}
	}
	
	public static void Show(bool top, bool right, bool center)
	{
		if (Instance)
		{
			Show();
			// center wins over top and right. Otherwise the two flags pick a corner, so top false
			// with right true gives bottomRight.
			var pos = Instance.center;
			if (!center)
			{
				if (top && right)
				{
					pos = Instance.topRight;
				}
				else if (top && !right)
				{
					pos = Instance.topLeft;
				}
				else if (!top && right)
				{
					pos = Instance.bottomRight;
				}
				else
				{
					pos = Instance.bottomLeft;
				}
			}
			Instance.CacheTransform.position = pos;
		}
	}
	
	public static void Hide()
	{
		if (Instance)
		{
			Instance.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each context menu entry stores the indicator's current position as that preset.
	/// </summary>
	[ContextMenu("SetCenter")]
	public void SetCenter()
	{
		center = transform.position;
	}
	
	[ContextMenu("SetTopLeft")]
	public void SetTopLeft()
	{
		topLeft = transform.position;
	}
	
	[ContextMenu("SetTopRight")]
	public void SetTopRight()
	{
		topRight = transform.position;
	}
	
	[ContextMenu("SetBottomLeft")]
	public void SetBottomLeft()
	{
		bottomLeft = transform.position;
	}
	
	[ContextMenu("SetBottomRight")]
	public void SetBottomRight()
	{
		bottomRight = transform.position;
	}
}
