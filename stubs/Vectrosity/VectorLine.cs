// Stand-in for the Vectrosity line library: VectorLine, LineType and Joins. Nothing is drawn; a line
// holds its colour and the transform it is drawn by.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {
	public enum LineType {
		Continuous
	}

	public enum Joins {
		Weld
	}

	public class VectorLine {
		public Color color = Color.white;
		public Transform drawTransform;

		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins) {
		}

		// Would redraw the line every frame.
		public void Draw3DAuto() {
		}
	}
}
