/*
 * Gizmo drawing helpers plus a serializable float range. The circle is drawn as a polygon of line
 * segments, and the arrow as a line with two head strokes.
 */
using System;
using UnityEngine;

namespace MeltaRa.Utillities {
	public static class GizmosExtra {
		public static void GizmosDrawCircle(Vector3 position, Vector3 up, float size, int divisions) {
			// The starting radius is up turned 90 degrees about X and scaled by size; for up along
			// Y it points along Z.
			Vector3 right = Quaternion.Euler(90f, 0f, 0f)*up*size;

			for (int i = 0; i < divisions; i++) {
				// Each step turns by 360/divisions degrees, so 4 divisions draw a square. With 0
				// divisions the loop does not run and nothing is drawn.
				Vector3 nextPoint = Quaternion.AngleAxis(360f/divisions, up)*right;

				Gizmos.DrawLine(position + right, position + nextPoint);
				right = nextPoint;
			}
		}

		public static void GizmosDrawArrow(Vector3 from, Vector3 to, float arrowSize) {
			Gizmos.DrawLine(from, to);
			Vector3 arrow = to - from;
			arrow = arrow.normalized*arrowSize;
			// The head strokes turn about Z, so they spread in the XY plane.
			Gizmos.DrawLine(to, to - Quaternion.Euler(0f, 0f, 45f)*arrow);
			Gizmos.DrawLine(to, to - Quaternion.Euler(0f, 0f, -45f)*arrow);
		}

	}

	[Serializable]
	public class Range {
		public float Min;
		public float Max;

		public bool WithinRange(float value) {
			// Both bounds are inclusive.
			return (Min <= value) && (Max >= value);
		}
	}
}
