/*
 * Holds a box size and exposes the transform position as a 2D point.
 */
using UnityEngine;
using IXTEVIO.Models;

public class AbstractDamageDetector : ModifiedMono {

	public Vector2 BoxSize;

	public Vector2 Position { get { return selfTransform.position; } }

	
}
